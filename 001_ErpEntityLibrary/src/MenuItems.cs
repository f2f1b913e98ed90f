namespace ErpEntityLibrary
{
    public partial class MenuItems { }
}
