namespace ErpEntityLibrary
{
    public partial class PerakendeLokasyonlar { }
}
