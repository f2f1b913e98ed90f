namespace ErpEntityLibrary
{
    public partial class IsTakibiBaslaBitir { }
}
