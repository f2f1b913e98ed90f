namespace ErpEntityLibrary
{
    public partial class Chat { }
}
