namespace ErpEntityLibrary
{
    public partial class UrunAgaciOperasyonResimleri { }
}
