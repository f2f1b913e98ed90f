namespace ErpEntityLibrary
{
    public partial class BankaHareketEslemeBaglantisi { }
}
