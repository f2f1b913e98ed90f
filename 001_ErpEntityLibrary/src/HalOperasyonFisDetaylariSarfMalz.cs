namespace ErpEntityLibrary
{
    public partial class HalOperasyonFisDetaylariSarfMalz { }
}
