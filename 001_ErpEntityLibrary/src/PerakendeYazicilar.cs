namespace ErpEntityLibrary
{
    public partial class PerakendeYazicilar { }
}
