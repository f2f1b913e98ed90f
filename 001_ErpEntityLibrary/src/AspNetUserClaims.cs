namespace ErpEntityLibrary
{
    public partial class AspNetUserClaims { }
}
