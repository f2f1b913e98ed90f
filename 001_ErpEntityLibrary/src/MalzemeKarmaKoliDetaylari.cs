namespace ErpEntityLibrary
{
    public partial class MalzemeKarmaKoliDetaylari { }
}
