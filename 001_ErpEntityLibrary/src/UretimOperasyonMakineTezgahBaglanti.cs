namespace ErpEntityLibrary
{
    public partial class UretimOperasyonMakineTezgahBaglanti { }
}
