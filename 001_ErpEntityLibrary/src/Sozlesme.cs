namespace ErpEntityLibrary
{
    public partial class Sozlesme { }
}
