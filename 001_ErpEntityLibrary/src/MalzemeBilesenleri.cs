namespace ErpEntityLibrary
{
    public partial class MalzemeBilesenleri { }
}
