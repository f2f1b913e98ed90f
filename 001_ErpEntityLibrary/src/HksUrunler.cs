namespace ErpEntityLibrary
{
    public partial class HksUrunler { }
}
