using System.Web.Http;
using static RenraLix.Helpers.AuthenticationHelper;

namespace RenraLix.Controllers
{
    public partial class CekController : ApiController
    {
    }
    /// <summary>
    /// Outcome of a cheque call: the account controller's result fields under the cheque name.
    /// </summary>
    public class IslemResultCek : CurrentAccountsController.IslemResultCari
    {
    }
    /// <summary>
    /// Generic wrapper adding the cheque payload to the base outcome type's result fields.
    /// </summary>
    public class IslemResultCek<T> : IslemResultCek
    {
        /// <summary>
        /// Cheque data of type T returned alongside the operation outcome.
        /// </summary>
        public T Cekler { get; set; }
    }
}
