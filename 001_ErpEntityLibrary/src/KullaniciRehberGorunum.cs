namespace ErpEntityLibrary
{
    public partial class KullaniciRehberGorunum { }
}
