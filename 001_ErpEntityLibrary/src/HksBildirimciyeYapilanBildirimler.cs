namespace ErpEntityLibrary
{
    public partial class HksBildirimciyeYapilanBildirimler { }
}
