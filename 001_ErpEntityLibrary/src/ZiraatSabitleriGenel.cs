namespace ErpEntityLibrary
{
    public partial class ZiraatSabitleriGenel { }
}
