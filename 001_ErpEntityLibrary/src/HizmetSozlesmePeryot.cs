namespace ErpEntityLibrary
{
    public partial class HizmetSozlesmePeryot { }
}
