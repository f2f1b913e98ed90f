namespace ErpEntityLibrary
{
    public partial class Hatirlatma { }
}
