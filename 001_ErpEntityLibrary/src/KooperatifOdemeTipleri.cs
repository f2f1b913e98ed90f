namespace ErpEntityLibrary
{
    public partial class KooperatifOdemeTipleri { }
}
