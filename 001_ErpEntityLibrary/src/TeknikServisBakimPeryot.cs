namespace ErpEntityLibrary
{
    public partial class TeknikServisBakimPeryot { }
}
