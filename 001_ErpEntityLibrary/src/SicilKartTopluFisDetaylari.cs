namespace ErpEntityLibrary
{
    public partial class SicilKartTopluFisDetaylari { }
}
