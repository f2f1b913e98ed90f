namespace ErpEntityLibrary
{
    public partial class BankaHesaplariCanli { }
}
