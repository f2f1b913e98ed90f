namespace ErpEntityLibrary
{
    public partial class IsTanimTipleri { }
}
