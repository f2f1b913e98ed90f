namespace ErpEntityLibrary
{
    public partial class ProjeKazanimlari { }
}
