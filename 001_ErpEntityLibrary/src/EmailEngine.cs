namespace ErpEntityLibrary
{
    public partial class EmailEngine { }
}
