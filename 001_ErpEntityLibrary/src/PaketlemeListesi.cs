namespace ErpEntityLibrary
{
    public partial class PaketlemeListesi { }
}
