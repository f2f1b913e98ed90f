namespace ErpEntityLibrary
{
    public partial class DestekTalepleri { }
}
