namespace ErpEntityLibrary
{
    public partial class MalzemeBilesenBaglantiMiktar { }
}
