namespace ErpEntityLibrary
{
    public partial class ExcelSiparisSablonu { }
}
