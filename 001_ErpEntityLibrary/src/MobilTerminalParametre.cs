namespace ErpEntityLibrary
{
    public partial class MobilTerminalParametre { }
}
