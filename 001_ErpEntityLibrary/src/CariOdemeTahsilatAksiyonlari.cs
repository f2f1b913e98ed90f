namespace ErpEntityLibrary
{
    public partial class CariOdemeTahsilatAksiyonlari { }
}
