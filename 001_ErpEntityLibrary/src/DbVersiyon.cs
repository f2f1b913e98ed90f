namespace ErpEntityLibrary
{
    public partial class DbVersiyon { }
}
