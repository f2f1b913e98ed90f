namespace ErpEntityLibrary
{
    public partial class Edefterler { }
}
