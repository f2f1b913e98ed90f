namespace ErpEntityLibrary
{
    public partial class UretimSeriLot { }
}
