namespace ErpEntityLibrary
{
    public partial class YazarKasaPoslar { }
}
