namespace ErpEntityLibrary
{
    public partial class YazarKasaPos { }
}
