namespace ErpEntityLibrary
{
    public partial class AspNetUsers { }
}
