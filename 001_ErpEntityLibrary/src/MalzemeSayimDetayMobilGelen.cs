namespace ErpEntityLibrary
{
    public partial class MalzemeSayimDetayMobilGelen { }
}
