namespace ErpEntityLibrary
{
    public partial class MalzemePaketlemeleri { }
}
