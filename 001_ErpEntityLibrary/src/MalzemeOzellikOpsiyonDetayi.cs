namespace ErpEntityLibrary
{
    public partial class MalzemeOzellikOpsiyonDetayi { }
}
