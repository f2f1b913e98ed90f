namespace ErpEntityLibrary
{
    public partial class CariBildirimler { }
}
