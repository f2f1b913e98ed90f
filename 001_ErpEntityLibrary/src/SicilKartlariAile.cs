namespace ErpEntityLibrary
{
    public partial class SicilKartlariAile { }
}
