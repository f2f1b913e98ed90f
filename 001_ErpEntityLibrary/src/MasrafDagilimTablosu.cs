namespace ErpEntityLibrary
{
    public partial class MasrafDagilimTablosu { }
}
