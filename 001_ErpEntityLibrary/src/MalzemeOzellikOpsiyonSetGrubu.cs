namespace ErpEntityLibrary
{
    public partial class MalzemeOzellikOpsiyonSetGrubu { }
}
