namespace ErpEntityLibrary
{
    public partial class DepoAdresBloklar { }
}
