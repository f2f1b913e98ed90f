/*
 * Queries the document web service for e-invoice users matching a tax-number filter between
 * 2000-01-01 and the given date, authenticating with the company's integrator credentials in HTTP
 * headers. A reply without users becomes a failure; otherwise the users are returned as success.
 */
using ErpEntityLibrary;
using Kutuphanem;
using RenraLix.QueryDocumentWSService;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace RenraLix.Helpers.SmartDonusum
{
    public partial class EfaturaSmart
    {
        public IslemResult<ResponseUser[]> EfaturaKullanicilariGetir(Sirketler sirket, string vknofiltresi, DateTime SorguTarihi)
        {
            QueryDocumentWSClient client = new QueryDocumentWSClient();
            // The scope binds OperationContext.Current to this client's channel, so headers set
            // below reach the call made inside it.
            using (new OperationContextScope(client.InnerChannel))
            {
                HttpRequestMessageProperty httpRequestMessageProperty = new HttpRequestMessageProperty();
                httpRequestMessageProperty.Headers.Add("Username", sirket.EntegratorKullaniciAdi);
                httpRequestMessageProperty.Headers.Add("Password", sirket.EntegratorSifre);
                var context = OperationContext.Current;
                var baslangictarih = string.Format("{0:yyyy-MM-dd}", Convert.ToDateTime("01-01-2000"));
                // For example, a query date of 5 March 2024 is sent as "2024-03-05".
                var bitistarih = string.Format("{0:yyyy-MM-dd}", SorguTarihi);
                context.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = httpRequestMessageProperty;
                // Result blocks until the call ends; failures surface as AggregateException.
                var response = client.QueryUsersAsync(baslangictarih, bitistarih, vknofiltresi).Result.@return;

                if (response.users == null && response.queryState != 0)
                {
                    return IslemResult<ResponseUser[]>.Fail(response.stateExplanation);
                }
                else if (response.users == null && response.queryState == 0)
                {
                    // With a zero state, a fixed message replaces the service's explanation.
                    return IslemResult<ResponseUser[]>.Fail("Cari E-fatura Mükellefi Değil.E-arşiv");
                }
                else
                {
                    return IslemResult<ResponseUser[]>.Success(response.users, null);
                }
            }
        }
    }
}
