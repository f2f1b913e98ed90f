namespace ErpEntityLibrary
{
    public partial class MuhasebeBeyannameler { }
}
