namespace ErpEntityLibrary
{
    public partial class HksBildirimSifatlari { }
}
