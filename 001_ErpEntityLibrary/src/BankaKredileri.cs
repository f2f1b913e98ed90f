namespace ErpEntityLibrary
{
    public partial class BankaKredileri { }
}
