namespace ErpEntityLibrary
{
    public partial class DepoAdresRaflar { }
}
