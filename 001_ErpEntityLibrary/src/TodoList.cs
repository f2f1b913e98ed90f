namespace ErpEntityLibrary
{
    public partial class TodoList { }
}
