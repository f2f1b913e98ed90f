namespace ErpEntityLibrary
{
    public partial class DepoAdresBolumleri { }
}
