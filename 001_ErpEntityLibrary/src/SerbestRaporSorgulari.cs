namespace ErpEntityLibrary
{
    public partial class SerbestRaporSorgulari { }
}
