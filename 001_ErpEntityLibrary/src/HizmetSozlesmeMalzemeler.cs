namespace ErpEntityLibrary
{
    public partial class HizmetSozlesmeMalzemeler { }
}
