namespace ErpEntityLibrary
{
    public partial class TeknikServisFisiBakimaTabiMalzemeler { }
}
