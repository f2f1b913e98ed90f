namespace ErpEntityLibrary
{
    public partial class CiftlikYemDusumler { }
}
