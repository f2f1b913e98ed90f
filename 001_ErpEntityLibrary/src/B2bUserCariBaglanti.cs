namespace ErpEntityLibrary
{
    public partial class B2bUserCariBaglanti { }
}
