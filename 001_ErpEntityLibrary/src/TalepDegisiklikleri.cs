namespace ErpEntityLibrary
{
    public partial class TalepDegisiklikleri { }
}
