namespace ErpEntityLibrary
{
    public partial class KantarTartimKarisim { }
}
