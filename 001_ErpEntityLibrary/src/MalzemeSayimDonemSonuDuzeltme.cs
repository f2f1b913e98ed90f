namespace ErpEntityLibrary
{
    public partial class MalzemeSayimDonemSonuDuzeltme { }
}
