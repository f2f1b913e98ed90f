namespace ErpEntityLibrary
{
    public partial class ExcelReportEngineOzelFonksiyonParametre { }
}
