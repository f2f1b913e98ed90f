namespace ErpEntityLibrary
{
    public partial class UretimPlanlamaTalepleri { }
}
