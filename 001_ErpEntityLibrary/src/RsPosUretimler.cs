namespace ErpEntityLibrary
{
    public partial class RsPosUretimler { }
}
