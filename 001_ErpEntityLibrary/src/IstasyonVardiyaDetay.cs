namespace ErpEntityLibrary
{
    public partial class IstasyonVardiyaDetay { }
}
