namespace ErpEntityLibrary
{
    public partial class ProjeIcerik { }
}
