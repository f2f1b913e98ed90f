namespace ErpEntityLibrary
{
    public partial class ExcelSiparisAktarimHavuzDetayi { }
}
