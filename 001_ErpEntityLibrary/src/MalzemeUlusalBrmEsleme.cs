namespace ErpEntityLibrary
{
    public partial class MalzemeUlusalBrmEsleme { }
}
