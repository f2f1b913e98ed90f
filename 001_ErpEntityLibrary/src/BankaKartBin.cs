namespace ErpEntityLibrary
{
    public partial class BankaKartBin { }
}
