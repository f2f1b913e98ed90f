namespace ErpEntityLibrary
{
    public partial class ExcelSiparisAktarimHavuzKaydi { }
}
