namespace ErpEntityLibrary
{
    public partial class BelgeHizmetGeliriDagitilanHizmetFaturalariSatisaYansiyan { }
}
