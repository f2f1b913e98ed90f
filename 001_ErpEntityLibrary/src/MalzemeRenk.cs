namespace ErpEntityLibrary
{
    public partial class MalzemeRenk { }
}
