namespace ErpEntityLibrary
{
    public partial class BankaDbsTanimlari { }
}
