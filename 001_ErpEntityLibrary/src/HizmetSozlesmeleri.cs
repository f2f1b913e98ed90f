namespace ErpEntityLibrary
{
    public partial class HizmetSozlesmeleri { }
}
