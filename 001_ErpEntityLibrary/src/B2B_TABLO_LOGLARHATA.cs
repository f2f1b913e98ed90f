namespace ErpEntityLibrary
{
    public partial class B2B_TABLO_LOGLARHATA { }
}
