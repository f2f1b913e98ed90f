namespace ErpEntityLibrary
{
    public partial class KullaniciDizaynOndegerleri { }
}
