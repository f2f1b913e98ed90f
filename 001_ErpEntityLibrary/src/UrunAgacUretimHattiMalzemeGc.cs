namespace ErpEntityLibrary
{
    public partial class UrunAgacUretimHattiMalzemeGc { }
}
