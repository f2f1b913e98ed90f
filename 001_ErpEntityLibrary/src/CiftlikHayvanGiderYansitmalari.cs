namespace ErpEntityLibrary
{
    public partial class CiftlikHayvanGiderYansitmalari { }
}
