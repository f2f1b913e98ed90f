namespace ErpEntityLibrary
{
    public partial class ZiraatSabitleriHayvan { }
}
