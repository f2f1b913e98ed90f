namespace ErpEntityLibrary
{
    public partial class EntegrasyonEvrimTemp { }
}
