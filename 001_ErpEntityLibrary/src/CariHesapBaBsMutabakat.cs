namespace ErpEntityLibrary
{
    public partial class CariHesapBaBsMutabakat { }
}
