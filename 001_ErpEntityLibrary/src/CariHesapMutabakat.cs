namespace ErpEntityLibrary
{
    public partial class CariHesapMutabakat { }
}
