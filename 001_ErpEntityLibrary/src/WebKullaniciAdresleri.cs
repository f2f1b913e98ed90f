namespace ErpEntityLibrary
{
    public partial class WebKullaniciAdresleri { }
}
