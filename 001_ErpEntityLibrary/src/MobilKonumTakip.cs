namespace ErpEntityLibrary
{
    public partial class MobilKonumTakip { }
}
