namespace ErpEntityLibrary
{
    public partial class MalzemelerCokluDiller { }
}
