namespace ErpEntityLibrary
{
    public partial class GrupMesajlari { }
}
