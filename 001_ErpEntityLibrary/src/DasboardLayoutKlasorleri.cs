namespace ErpEntityLibrary
{
    public partial class DasboardLayoutKlasorleri { }
}
