namespace ErpEntityLibrary
{
    public partial class SicilKartHareketleri { }
}
