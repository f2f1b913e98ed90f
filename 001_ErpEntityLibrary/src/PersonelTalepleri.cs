namespace ErpEntityLibrary
{
    public partial class PersonelTalepleri { }
}
