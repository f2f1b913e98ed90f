namespace ErpEntityLibrary
{
    public partial class TaslakUretimler { }
}
