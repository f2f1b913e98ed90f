namespace ErpEntityLibrary
{
    public partial class MasrafDagilimFisleri { }
}
