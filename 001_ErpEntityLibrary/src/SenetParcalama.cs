namespace ErpEntityLibrary
{
    public partial class SenetParcalama { }
}
