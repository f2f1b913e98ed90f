namespace ErpEntityLibrary
{
    public partial class DasboardLayout { }
}
