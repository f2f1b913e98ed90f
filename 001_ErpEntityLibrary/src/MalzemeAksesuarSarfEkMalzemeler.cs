namespace ErpEntityLibrary
{
    public partial class MalzemeAksesuarSarfEkMalzemeler { }
}
