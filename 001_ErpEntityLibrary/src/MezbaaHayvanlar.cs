namespace ErpEntityLibrary
{
    public partial class MezbaaHayvanlar { }
}
