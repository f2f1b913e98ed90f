namespace ErpEntityLibrary
{
    public partial class AspNetRoles { }
}
