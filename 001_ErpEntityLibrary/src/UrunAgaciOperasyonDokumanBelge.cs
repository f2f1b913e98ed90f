namespace ErpEntityLibrary
{
    public partial class UrunAgaciOperasyonDokumanBelge { }
}
