namespace ErpEntityLibrary
{
    public partial class MerchChecklist { }
}
