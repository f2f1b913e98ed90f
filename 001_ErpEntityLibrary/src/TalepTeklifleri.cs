namespace ErpEntityLibrary
{
    public partial class TalepTeklifleri { }
}
