namespace ErpEntityLibrary
{
    public partial class Mesajlar { }
}
