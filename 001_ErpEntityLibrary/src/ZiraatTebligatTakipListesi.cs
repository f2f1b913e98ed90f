namespace ErpEntityLibrary
{
    public partial class ZiraatTebligatTakipListesi { }
}
