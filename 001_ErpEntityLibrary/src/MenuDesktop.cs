namespace ErpEntityLibrary
{
    public partial class MenuDesktop { }
}
