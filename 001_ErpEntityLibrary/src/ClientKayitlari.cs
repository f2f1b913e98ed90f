namespace ErpEntityLibrary
{
    public partial class ClientKayitlari { }
}
