namespace ErpEntityLibrary
{
    public partial class EAdisyon { }
}
