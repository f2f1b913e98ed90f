namespace ErpEntityLibrary
{
    public partial class WebTakipettiklerim { }
}
