namespace ErpEntityLibrary
{
    public partial class RsPosUretimPersonel { }
}
