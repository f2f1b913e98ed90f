namespace ErpEntityLibrary
{
    public partial class MalzemeSvgSemaMalzemeAtamasi { }
}
