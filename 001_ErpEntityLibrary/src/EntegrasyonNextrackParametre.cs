namespace ErpEntityLibrary
{
    public partial class EntegrasyonNextrackParametre { }
}
