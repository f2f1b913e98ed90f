namespace ErpEntityLibrary
{
    public partial class ZiraatSicilHareketleri { }
}
