namespace ErpEntityLibrary
{
    public partial class MuhtasarArgeTanimlari { }
}
