namespace ErpEntityLibrary
{
    public partial class MuhasebelestirmeAyar { }
}
