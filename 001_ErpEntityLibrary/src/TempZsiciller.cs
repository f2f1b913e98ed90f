namespace ErpEntityLibrary
{
    public partial class TempZsiciller { }
}
