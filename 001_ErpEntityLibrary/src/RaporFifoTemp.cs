namespace ErpEntityLibrary
{
    public partial class RaporFifoTemp { }
}
