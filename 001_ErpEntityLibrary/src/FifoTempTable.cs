namespace ErpEntityLibrary
{
    public partial class FifoTempTable { }
}
