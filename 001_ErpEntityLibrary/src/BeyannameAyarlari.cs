namespace ErpEntityLibrary
{
    public partial class BeyannameAyarlari { }
}
