namespace ErpEntityLibrary
{
    public partial class LantekYeniSacList { }
}
