namespace ErpEntityLibrary
{
    public partial class PersonelKanunTanimlari { }
}
