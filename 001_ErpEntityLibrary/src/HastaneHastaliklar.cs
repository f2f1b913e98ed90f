namespace ErpEntityLibrary
{
    public partial class HastaneHastaliklar { }
}
