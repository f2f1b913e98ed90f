namespace ErpEntityLibrary
{
    public partial class YuklemeEmirleri { }
}
