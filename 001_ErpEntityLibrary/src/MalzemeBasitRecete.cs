namespace ErpEntityLibrary
{
    public partial class MalzemeBasitRecete { }
}
