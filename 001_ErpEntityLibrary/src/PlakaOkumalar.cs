namespace ErpEntityLibrary
{
    public partial class PlakaOkumalar { }
}
