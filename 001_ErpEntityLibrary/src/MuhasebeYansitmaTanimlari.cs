namespace ErpEntityLibrary
{
    public partial class MuhasebeYansitmaTanimlari { }
}
