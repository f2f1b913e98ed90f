namespace ErpEntityLibrary
{
    public partial class UrunAgaciMaliyetGecmisi { }
}
