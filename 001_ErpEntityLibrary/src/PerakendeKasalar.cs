namespace ErpEntityLibrary
{
    public partial class PerakendeKasalar { }
}
