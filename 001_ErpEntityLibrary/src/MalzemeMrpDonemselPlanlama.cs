namespace ErpEntityLibrary
{
    public partial class MalzemeMrpDonemselPlanlama { }
}
