namespace ErpEntityLibrary
{
    public partial class KasaDevirOnayliTutarlar { }
}
