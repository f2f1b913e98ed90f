namespace ErpEntityLibrary
{
    public partial class TasinmazTipi { }
}
