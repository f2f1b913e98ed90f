namespace ErpEntityLibrary
{
    public partial class LogEticaret { }
}
