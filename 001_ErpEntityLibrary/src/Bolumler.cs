namespace ErpEntityLibrary
{
    public partial class Bolumler { }
}
