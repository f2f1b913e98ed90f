namespace ErpEntityLibrary
{
    public partial class MalzemeSayimDetayMobilYenidenSayilacak { }
}
