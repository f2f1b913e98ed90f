namespace ErpEntityLibrary
{
    public partial class DigerOdemeVeAlacaklar { }
}
