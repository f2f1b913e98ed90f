namespace ErpEntityLibrary
{
    public partial class TasinmazResimleri { }
}
