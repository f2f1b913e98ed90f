namespace ErpEntityLibrary
{
    public partial class SozlesmeHistory { }
}
