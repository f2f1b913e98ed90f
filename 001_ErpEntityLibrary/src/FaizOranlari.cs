namespace ErpEntityLibrary
{
    public partial class FaizOranlari { }
}
