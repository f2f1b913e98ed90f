namespace ErpEntityLibrary
{
    public partial class VaryantTanimlari { }
}
