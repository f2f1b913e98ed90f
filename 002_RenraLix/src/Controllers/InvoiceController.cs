/*
 * Reports whether a document number is already taken in a company, with types in
 * EInvoiceArchiveDocumentTypes sharing one number pool and every other type checked only against
 * its own type.
 */
using System;
using System.Linq;
using System.Net.Http;                 // HttpResponseMessage
using System.Web.Http;                 // ApiController, [HttpPost]
using System.Data.Entity;
using System.Data.SqlClient;
using ErpEntityLibrary;
using System.Data.Entity.Validation;
using RenraLix.Models;
using QRCoder;
using System.Drawing.Imaging;
using Serilog;

namespace RenraLix.Controllers
{
    public partial class InvoiceController : ApiController
    {
        /// <summary>
        /// Aynı fatura/irsaliye numarasının aynı firma içinde başka bir kayıtta kullanılıp kullanılmadığını kontrol eder.
        /// </summary>
        private static bool IsInvoiceNumberAlreadyUsed(Erp_EntitiyEntities erp, string invoiceNo, int invoiceType, string companyCode, int excludeBelgeId = 0)
        {
            // A blank or whitespace number counts as unused, so no database query runs.
            if (string.IsNullOrWhiteSpace(invoiceNo))
                return false;

            short invType = (short)invoiceType;
            // Any record whose type is in EInvoiceArchiveDocumentTypes counts as a clash, not just
            // one of the same type.
            if (EInvoiceArchiveDocumentTypes.Contains(invType))
            {
                // excludeBelgeId leaves out the record being edited, so it never clashes with
                // itself.
                return erp.Belgeler.Any(x =>
                    x.No == invoiceNo &&
                    x.SirketKodu == companyCode &&
                    x.BelgeId != excludeBelgeId && x.Turu.HasValue &&
                    EInvoiceArchiveDocumentTypes.Contains(x.Turu.Value));
            }

            // Other types match only records of exactly the same type.
            return erp.Belgeler.Any(x =>
                x.No == invoiceNo &&
                x.Turu == (short)invType &&
                x.SirketKodu == companyCode &&
                x.BelgeId != excludeBelgeId);
        }
    }
}
