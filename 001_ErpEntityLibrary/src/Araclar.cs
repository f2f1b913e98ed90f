namespace ErpEntityLibrary
{
    public partial class Araclar { }
}
