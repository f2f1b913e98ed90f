namespace ErpEntityLibrary
{
    public partial class SozlesmeDigerOdemeAlacaklar { }
}
