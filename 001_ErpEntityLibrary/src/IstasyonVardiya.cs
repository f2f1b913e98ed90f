namespace ErpEntityLibrary
{
    public partial class IstasyonVardiya { }
}
