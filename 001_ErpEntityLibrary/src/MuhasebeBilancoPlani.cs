namespace ErpEntityLibrary
{
    public partial class MuhasebeBilancoPlani { }
}
