namespace ErpEntityLibrary
{
    public partial class MalzemeTedarikciListesi { }
}
