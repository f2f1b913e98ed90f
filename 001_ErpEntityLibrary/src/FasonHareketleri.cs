namespace ErpEntityLibrary
{
    public partial class FasonHareketleri { }
}
