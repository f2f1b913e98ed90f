namespace ErpEntityLibrary
{
    public partial class RSItems { }
}
