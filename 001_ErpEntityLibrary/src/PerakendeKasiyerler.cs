namespace ErpEntityLibrary
{
    public partial class PerakendeKasiyerler { }
}
