namespace ErpEntityLibrary
{
    public partial class KullaniciSession { }
}
