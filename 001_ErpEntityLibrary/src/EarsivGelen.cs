namespace ErpEntityLibrary
{
    public partial class EarsivGelen { }
}
