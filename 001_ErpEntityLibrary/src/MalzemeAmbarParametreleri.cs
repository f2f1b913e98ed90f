namespace ErpEntityLibrary
{
    public partial class MalzemeAmbarParametreleri { }
}
