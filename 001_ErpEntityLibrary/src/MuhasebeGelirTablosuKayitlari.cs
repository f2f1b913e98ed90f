namespace ErpEntityLibrary
{
    public partial class MuhasebeGelirTablosuKayitlari { }
}
