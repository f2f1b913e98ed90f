namespace ErpEntityLibrary
{
    public partial class PersonelEkKazancTutarlari { }
}
