namespace ErpEntityLibrary
{
    public partial class UrunAgacUretimHatti { }
}
