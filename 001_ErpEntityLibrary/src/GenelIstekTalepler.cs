namespace ErpEntityLibrary
{
    public partial class GenelIstekTalepler { }
}
