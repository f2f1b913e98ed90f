namespace ErpEntityLibrary
{
    public partial class TeminatKomisyonlari { }
}
