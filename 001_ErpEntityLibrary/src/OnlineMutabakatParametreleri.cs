namespace ErpEntityLibrary
{
    public partial class OnlineMutabakatParametreleri { }
}
