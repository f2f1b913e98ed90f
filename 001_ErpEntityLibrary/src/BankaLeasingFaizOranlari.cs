namespace ErpEntityLibrary
{
    public partial class BankaLeasingFaizOranlari { }
}
