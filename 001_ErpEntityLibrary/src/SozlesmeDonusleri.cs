namespace ErpEntityLibrary
{
    public partial class SozlesmeDonusleri { }
}
