namespace ErpEntityLibrary
{
    public partial class BankaEntegrasyonHareketleri { }
}
