namespace RenraLix.Models.Invoice
{
    /// <summary>
    /// Holds a generated invoice number along with its content.
    /// </summary>
    public class FaturaNumaraGetirViewModel
    {
        public string FaturaIcerigi { get; set; }
        public string FaturaNo { get; set; }
    }
}
