namespace ErpEntityLibrary
{
    public partial class VarlikEmtia { }
}
