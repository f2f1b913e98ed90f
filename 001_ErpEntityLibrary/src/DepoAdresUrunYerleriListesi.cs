namespace ErpEntityLibrary
{
    public partial class DepoAdresUrunYerleriListesi { }
}
