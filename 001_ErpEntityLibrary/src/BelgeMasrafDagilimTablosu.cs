namespace ErpEntityLibrary
{
    public partial class BelgeMasrafDagilimTablosu { }
}
