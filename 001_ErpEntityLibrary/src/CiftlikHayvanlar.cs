namespace ErpEntityLibrary
{
    public partial class CiftlikHayvanlar { }
}
