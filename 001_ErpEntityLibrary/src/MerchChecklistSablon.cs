namespace ErpEntityLibrary
{
    public partial class MerchChecklistSablon { }
}
