namespace ErpEntityLibrary
{
    public partial class LantekYeniJobList { }
}
