namespace ErpEntityLibrary
{
    public partial class TopluMesajAnaKaydi { }
}
