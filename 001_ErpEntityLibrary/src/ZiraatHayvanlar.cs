namespace ErpEntityLibrary
{
    public partial class ZiraatHayvanlar { }
}
