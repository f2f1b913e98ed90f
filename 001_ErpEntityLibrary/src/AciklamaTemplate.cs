namespace ErpEntityLibrary
{
    public partial class AciklamaTemplate { }
}
