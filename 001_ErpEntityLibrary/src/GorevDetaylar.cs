namespace ErpEntityLibrary
{
    public partial class GorevDetaylar { }
}
