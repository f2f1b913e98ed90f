namespace ErpEntityLibrary
{
    public partial class EsyaKapcinsi { }
}
