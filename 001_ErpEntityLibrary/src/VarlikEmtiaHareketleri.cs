namespace ErpEntityLibrary
{
    public partial class VarlikEmtiaHareketleri { }
}
