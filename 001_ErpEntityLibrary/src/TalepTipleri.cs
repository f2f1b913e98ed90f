namespace ErpEntityLibrary
{
    public partial class TalepTipleri { }
}
