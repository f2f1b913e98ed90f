namespace ErpEntityLibrary
{
    public partial class IstasyonVardiyaVeresiye { }
}
