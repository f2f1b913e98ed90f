namespace ErpEntityLibrary
{
    public partial class UrunAgacUretimHattiOperasyon { }
}
