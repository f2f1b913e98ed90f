namespace ErpEntityLibrary
{
    public partial class EIrsaliyeYaniti { }
}
