namespace ErpEntityLibrary
{
    public partial class FasonTakibi { }
}
