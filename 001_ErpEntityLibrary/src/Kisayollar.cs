namespace ErpEntityLibrary
{
    public partial class Kisayollar { }
}
