namespace ErpEntityLibrary
{
    public partial class UretimOperasyonlariMaliyet { }
}
