namespace ErpEntityLibrary
{
    public partial class TempZAraziler { }
}
