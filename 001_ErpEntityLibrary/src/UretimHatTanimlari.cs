namespace ErpEntityLibrary
{
    public partial class UretimHatTanimlari { }
}
