namespace ErpEntityLibrary
{
    public partial class SikKullanilanlar { }
}
