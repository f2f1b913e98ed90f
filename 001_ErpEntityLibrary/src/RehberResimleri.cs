namespace ErpEntityLibrary
{
    public partial class RehberResimleri { }
}
