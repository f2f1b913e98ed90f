namespace ErpEntityLibrary
{
    public partial class CariOdemeTahsilatAksiyonDetaylari { }
}
