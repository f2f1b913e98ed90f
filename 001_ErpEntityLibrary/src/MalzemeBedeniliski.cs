namespace ErpEntityLibrary
{
    public partial class MalzemeBedeniliski { }
}
