namespace ErpEntityLibrary
{
    public partial class DepoAdresKatlar { }
}
