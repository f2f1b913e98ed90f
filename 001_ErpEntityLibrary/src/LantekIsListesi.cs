namespace ErpEntityLibrary
{
    public partial class LantekIsListesi { }
}
