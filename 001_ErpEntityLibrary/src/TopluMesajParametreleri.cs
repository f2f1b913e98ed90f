namespace ErpEntityLibrary
{
    public partial class TopluMesajParametreleri { }
}
