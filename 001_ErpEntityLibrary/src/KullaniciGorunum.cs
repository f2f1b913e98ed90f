namespace ErpEntityLibrary
{
    public partial class KullaniciGorunum { }
}
