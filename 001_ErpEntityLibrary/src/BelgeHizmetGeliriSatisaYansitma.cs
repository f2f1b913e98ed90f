namespace ErpEntityLibrary
{
    public partial class BelgeHizmetGeliriSatisaYansitma { }
}
