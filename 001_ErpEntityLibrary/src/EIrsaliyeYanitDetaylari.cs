namespace ErpEntityLibrary
{
    public partial class EIrsaliyeYanitDetaylari { }
}
