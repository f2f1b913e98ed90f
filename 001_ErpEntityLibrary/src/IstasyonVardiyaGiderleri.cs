namespace ErpEntityLibrary
{
    public partial class IstasyonVardiyaGiderleri { }
}
