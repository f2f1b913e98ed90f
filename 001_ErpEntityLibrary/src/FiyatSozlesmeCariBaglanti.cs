namespace ErpEntityLibrary
{
    public partial class FiyatSozlesmeCariBaglanti { }
}
