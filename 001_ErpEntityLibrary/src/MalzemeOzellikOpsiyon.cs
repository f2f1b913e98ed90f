namespace ErpEntityLibrary
{
    public partial class MalzemeOzellikOpsiyon { }
}
