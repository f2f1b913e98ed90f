/*
 * Names, as a single string, which kind of static ERP data a caller is asking for.
 */
namespace RenraLix.Models.Erp
{
    public class ErpStatikDataRequest
    {
        public string Tur { get; set; }
    }
}
