namespace ErpEntityLibrary
{
    public partial class AkreditifOdemePlani { }
}
