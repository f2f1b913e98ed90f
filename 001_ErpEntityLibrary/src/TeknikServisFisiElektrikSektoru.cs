namespace ErpEntityLibrary
{
    public partial class TeknikServisFisiElektrikSektoru { }
}
