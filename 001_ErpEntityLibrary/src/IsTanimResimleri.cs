namespace ErpEntityLibrary
{
    public partial class IsTanimResimleri { }
}
