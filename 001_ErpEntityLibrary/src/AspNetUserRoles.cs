namespace ErpEntityLibrary
{
    public partial class AspNetUserRoles { }
}
