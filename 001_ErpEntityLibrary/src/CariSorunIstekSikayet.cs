namespace ErpEntityLibrary
{
    public partial class CariSorunIstekSikayet { }
}
