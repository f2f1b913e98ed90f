namespace ErpEntityLibrary
{
    public partial class MalzemeBasitOperasyon { }
}
