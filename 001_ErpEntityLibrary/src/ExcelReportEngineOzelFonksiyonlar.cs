namespace ErpEntityLibrary
{
    public partial class ExcelReportEngineOzelFonksiyonlar { }
}
