namespace ErpEntityLibrary
{
    public partial class SicilKartTopluFisler { }
}
