namespace ErpEntityLibrary
{
    public partial class FiyatSozlesmeleri { }
}
