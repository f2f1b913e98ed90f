namespace ErpEntityLibrary
{
    public partial class EfaturaMalzemeEsleme { }
}
