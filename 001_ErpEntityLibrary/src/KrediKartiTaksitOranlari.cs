namespace ErpEntityLibrary
{
    public partial class KrediKartiTaksitOranlari { }
}
