namespace ErpEntityLibrary
{
    public partial class EmanetTakibiKasaBanka { }
}
