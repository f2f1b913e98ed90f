namespace ErpEntityLibrary
{
    public partial class TalepKanali { }
}
