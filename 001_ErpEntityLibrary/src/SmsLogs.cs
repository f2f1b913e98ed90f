namespace ErpEntityLibrary
{
    public partial class SmsLogs { }
}
