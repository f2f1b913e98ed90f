namespace ErpEntityLibrary
{
    public partial class FormDizaynlari { }
}
