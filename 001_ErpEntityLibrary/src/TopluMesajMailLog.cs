namespace ErpEntityLibrary
{
    public partial class TopluMesajMailLog { }
}
