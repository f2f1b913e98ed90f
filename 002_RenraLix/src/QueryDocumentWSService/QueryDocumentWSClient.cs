using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace RenraLix.QueryDocumentWSService
{
    /// <summary>
    /// The integrator's document query service (SOAP, document/literal, unqualified children);
    /// the endpoint comes from Web.config's system.serviceModel client section.
    /// </summary>
    [ServiceContract(Namespace = "http://queryinvoiceservice.entegrator.com/", ConfigurationName = "QueryDocumentWSService.QueryDocumentWS")]
    public interface QueryDocumentWS
    {
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<QueryUsersResponse> QueryUsersAsync(QueryUsersRequest request);
    }

    [MessageContract(WrapperName = "QueryUsers", WrapperNamespace = "http://queryinvoiceservice.entegrator.com/", IsWrapped = true)]
    public class QueryUsersRequest
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string startdate;

        [MessageBodyMember(Namespace = "", Order = 1)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string finishDate;

        [MessageBodyMember(Namespace = "", Order = 2)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string vkn_tckn;

        public QueryUsersRequest()
        {
        }

        public QueryUsersRequest(string startdate, string finishDate, string vkn_tckn)
        {
            this.startdate = startdate;
            this.finishDate = finishDate;
            this.vkn_tckn = vkn_tckn;
        }
    }

    [MessageContract(WrapperName = "QueryUsersResponse", WrapperNamespace = "http://queryinvoiceservice.entegrator.com/", IsWrapped = true)]
    public class QueryUsersResponse
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public UserQueryResponse @return;
    }

    [XmlType(Namespace = "http://queryinvoiceservice.entegrator.com/")]
    public class UserQueryResponse
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public int queryState { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)]
        public string stateExplanation { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 2)]
        public int userCount { get; set; }

        [XmlElement("users", Form = XmlSchemaForm.Unqualified, Order = 3)]
        public ResponseUser[] users { get; set; }
    }

    [XmlType(Namespace = "http://queryinvoiceservice.entegrator.com/")]
    public class ResponseUser
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public string vkn_tckn { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)]
        public string unvan_ad { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 2)]
        public string etiket { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 3)]
        public string tip { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 4)]
        public string ilkKayitZamani { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 5)]
        public string etiketKayitZamani { get; set; }
    }

    public class QueryDocumentWSClient : ClientBase<QueryDocumentWS>, QueryDocumentWS
    {
        public QueryDocumentWSClient()
        {
        }

        Task<QueryUsersResponse> QueryDocumentWS.QueryUsersAsync(QueryUsersRequest request)
        {
            return Channel.QueryUsersAsync(request);
        }

        public Task<QueryUsersResponse> QueryUsersAsync(string startdate, string finishDate, string vkn_tckn)
        {
            return ((QueryDocumentWS)this).QueryUsersAsync(new QueryUsersRequest(startdate, finishDate, vkn_tckn));
        }
    }
}
