namespace ErpEntityLibrary
{
    public partial class ZiraatSabitleriAraziTur { }
}
