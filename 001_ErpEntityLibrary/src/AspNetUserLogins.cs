namespace ErpEntityLibrary
{
    public partial class AspNetUserLogins { }
}
