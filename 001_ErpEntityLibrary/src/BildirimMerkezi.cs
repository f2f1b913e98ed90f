namespace ErpEntityLibrary
{
    public partial class BildirimMerkezi { }
}
