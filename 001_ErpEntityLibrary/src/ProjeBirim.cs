namespace ErpEntityLibrary
{
    public partial class ProjeBirim { }
}
