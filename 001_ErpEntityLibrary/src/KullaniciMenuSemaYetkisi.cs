namespace ErpEntityLibrary
{
    public partial class KullaniciMenuSemaYetkisi { }
}
