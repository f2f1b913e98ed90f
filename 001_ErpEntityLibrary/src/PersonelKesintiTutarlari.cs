namespace ErpEntityLibrary
{
    public partial class PersonelKesintiTutarlari { }
}
