namespace ErpEntityLibrary
{
    public partial class GelenCagrilar { }
}
