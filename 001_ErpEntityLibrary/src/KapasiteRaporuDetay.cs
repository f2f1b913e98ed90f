namespace ErpEntityLibrary
{
    public partial class KapasiteRaporuDetay { }
}
