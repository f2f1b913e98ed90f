namespace ErpEntityLibrary
{
    public partial class MalzemeBeden { }
}
