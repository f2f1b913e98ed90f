namespace ErpEntityLibrary
{
    public partial class RsDokuman { }
}
