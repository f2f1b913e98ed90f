namespace ErpEntityLibrary
{
    public partial class PlanliOdemeDetayi { }
}
