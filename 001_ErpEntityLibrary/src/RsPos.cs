namespace ErpEntityLibrary
{
    public partial class RsPos { }
}
