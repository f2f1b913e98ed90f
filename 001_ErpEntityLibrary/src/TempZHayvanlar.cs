namespace ErpEntityLibrary
{
    public partial class TempZHayvanlar { }
}
