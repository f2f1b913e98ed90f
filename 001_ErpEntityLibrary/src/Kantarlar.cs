namespace ErpEntityLibrary
{
    public partial class Kantarlar { }
}
