namespace ErpEntityLibrary
{
    public partial class DokumanYonetimKlasorler { }
}
