namespace ErpEntityLibrary
{
    public partial class NumaraSablonuDinamik { }
}
