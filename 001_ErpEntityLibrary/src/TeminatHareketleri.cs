namespace ErpEntityLibrary
{
    public partial class TeminatHareketleri { }
}
