namespace ErpEntityLibrary
{
    public partial class Bankalar { }
}
