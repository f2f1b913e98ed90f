namespace ErpEntityLibrary
{
    public partial class BelgeHizmetDagilimTablosu { }
}
