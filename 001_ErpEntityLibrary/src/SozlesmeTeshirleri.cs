namespace ErpEntityLibrary
{
    public partial class SozlesmeTeshirleri { }
}
