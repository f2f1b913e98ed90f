namespace ErpEntityLibrary
{
    public partial class IstasyonVardiyaGelirleri { }
}
