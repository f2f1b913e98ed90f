namespace ErpEntityLibrary
{
    public partial class BankaHareketEslemeBaglantisiEtiketleri { }
}
