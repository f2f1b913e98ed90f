namespace ErpEntityLibrary
{
    public partial class CARI_HRK { }
}
