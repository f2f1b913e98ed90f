namespace ErpEntityLibrary
{
    public partial class FiyatTipi { }
}
