namespace ErpEntityLibrary
{
    public partial class ST_TABLO_ALIMKOSULDETAY { }
}
