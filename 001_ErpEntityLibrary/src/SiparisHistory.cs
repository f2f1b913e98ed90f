namespace ErpEntityLibrary
{
    public partial class SiparisHistory { }
}
