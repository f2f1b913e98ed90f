namespace ErpEntityLibrary
{
    public partial class MaliMusavirler { }
}
