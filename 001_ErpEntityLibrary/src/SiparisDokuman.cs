namespace ErpEntityLibrary
{
    public partial class SiparisDokuman { }
}
