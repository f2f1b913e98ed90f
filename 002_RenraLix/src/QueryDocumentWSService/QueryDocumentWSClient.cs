/*
 * A SOAP client for the integrator's document query service, built on WCF. The QueryDocumentWS
 * contract names four operations. Each operation has a request and a response message contract
 * that wrap their fields in one element of the service namespace. The response bodies are read
 * into plain XmlSerializer classes. QueryDocumentWSClient implements each operation explicitly by
 * forwarding to its Channel. Its public methods build the request from strings and hand back only
 * the `@return` object. Every argument and most response values travel as strings, so the client
 * does no conversion or checking of its own.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace RenraLix.QueryDocumentWSService
{
    /// <summary>
    /// The integrator's document query service (SOAP, document/literal, unqualified children); the endpoint comes from Web.config's
    /// system.serviceModel client section.
    /// </summary>
    [ServiceContract(Namespace = "http://queryinvoiceservice.entegrator.com/", ConfigurationName = "QueryDocumentWSService.QueryDocumentWS")]
    public interface QueryDocumentWS
    {
        /// <summary>
        /// With an empty Action, the SOAPAction header is empty and the service has to dispatch on
        /// the body's wrapper element. The ReplyAction of "*" accepts a reply whatever its action.
        /// SupportFaults makes the XmlSerializer read SOAP faults as well.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        QueryUsersResponse QueryUsers(QueryUsersRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        QueryOutboxDocumentResponse QueryOutboxDocument(QueryOutboxDocumentRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        QueryInboxDocumentResponse QueryInboxDocument(QueryInboxDocumentRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        QueryInboxDocumentsWithDocumentDateResponse QueryInboxDocumentsWithDocumentDate(QueryInboxDocumentsWithDocumentDateRequest request);
    }

    /// <summary>
    /// IsWrapped puts the three fields inside one QueryUsers element in the service namespace.
    /// Namespace "" and the Unqualified form leave the child elements without a namespace.
    /// </summary>
    [MessageContract(WrapperName = "QueryUsers", WrapperNamespace = "http://queryinvoiceservice.entegrator.com/", IsWrapped = true)]
    public class QueryUsersRequest
    {
        /// <summary>
        /// Element names come from the field names as written, so the lowercase "startdate" next to
        /// "finishDate" is what goes on the wire. Renaming a field changes the message. Order fixes
        /// the sequence of the child elements.
        /// </summary>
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

        /// <summary>
        /// Stores the three strings as given, with no date or number check. A null argument leaves
        /// that field null.
        /// </summary>
        public QueryUsersRequest(string startdate, string finishDate, string vkn_tckn)
        {
            this.startdate = startdate;
            this.finishDate = finishDate;
            this.vkn_tckn = vkn_tckn;
        }
    }

    /// <summary>
    /// The response body is one "return" element. The `@` prefix only lets the C# keyword be used
    /// as the field name.
    /// </summary>
    [MessageContract(WrapperName = "QueryUsersResponse", WrapperNamespace = "http://queryinvoiceservice.entegrator.com/", IsWrapped = true)]
    public class QueryUsersResponse
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public UserQueryResponse @return;
    }

    /// <summary>
    /// The outbox and inbox requests have the same three fields in the same order. They differ only
    /// in the wrapper element name, which selects the operation.
    /// </summary>
    [MessageContract(WrapperName = "QueryOutboxDocument", WrapperNamespace = "http://queryinvoiceservice.entegrator.com/", IsWrapped = true)]
    public class QueryOutboxDocumentRequest
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string paramType;

        [MessageBodyMember(Namespace = "", Order = 1)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string parameter;

        /// <summary>
        /// withXML is a string, not a bool. Callers pass the service's own flag text.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 2)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string withXML;

        public QueryOutboxDocumentRequest()
        {
        }

        public QueryOutboxDocumentRequest(string paramType, string parameter, string withXML)
        {
            this.paramType = paramType;
            this.parameter = parameter;
            this.withXML = withXML;
        }
    }

    [MessageContract(WrapperName = "QueryOutboxDocumentResponse", WrapperNamespace = "http://queryinvoiceservice.entegrator.com/", IsWrapped = true)]
    public class QueryOutboxDocumentResponse
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public DocumentQueryResponse @return;
    }

    [MessageContract(WrapperName = "QueryInboxDocument", WrapperNamespace = "http://queryinvoiceservice.entegrator.com/", IsWrapped = true)]
    public class QueryInboxDocumentRequest
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string paramType;

        [MessageBodyMember(Namespace = "", Order = 1)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string parameter;

        [MessageBodyMember(Namespace = "", Order = 2)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string withXML;

        public QueryInboxDocumentRequest()
        {
        }

        public QueryInboxDocumentRequest(string paramType, string parameter, string withXML)
        {
            this.paramType = paramType;
            this.parameter = parameter;
            this.withXML = withXML;
        }
    }

    [MessageContract(WrapperName = "QueryInboxDocumentResponse", WrapperNamespace = "http://queryinvoiceservice.entegrator.com/", IsWrapped = true)]
    public class QueryInboxDocumentResponse
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public DocumentQueryResponse @return;
    }

    /// <summary>
    /// Seven fields are sent in Order 0 to 6. Inserting a field means renumbering the fields after
    /// it.
    /// </summary>
    [MessageContract(WrapperName = "QueryInboxDocumentsWithDocumentDate", WrapperNamespace = "http://queryinvoiceservice.entegrator.com/", IsWrapped = true)]
    public class QueryInboxDocumentsWithDocumentDateRequest
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string startDate;

        [MessageBodyMember(Namespace = "", Order = 1)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string endDate;

        [MessageBodyMember(Namespace = "", Order = 2)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string documentType;

        [MessageBodyMember(Namespace = "", Order = 3)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string queried;

        [MessageBodyMember(Namespace = "", Order = 4)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string withXML;

        [MessageBodyMember(Namespace = "", Order = 5)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string takenFromEntegrator;

        /// <summary>
        /// minRecordId is sent as text, while the response reports maxRecordIdinList as an int.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 6)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string minRecordId;

        public QueryInboxDocumentsWithDocumentDateRequest()
        {
        }

        public QueryInboxDocumentsWithDocumentDateRequest(string startDate, string endDate, string documentType, string queried, string withXML, string takenFromEntegrator, string minRecordId)
        {
            this.startDate = startDate;
            this.endDate = endDate;
            this.documentType = documentType;
            this.queried = queried;
            this.withXML = withXML;
            this.takenFromEntegrator = takenFromEntegrator;
            this.minRecordId = minRecordId;
        }
    }

    [MessageContract(WrapperName = "QueryInboxDocumentsWithDocumentDateResponse", WrapperNamespace = "http://queryinvoiceservice.entegrator.com/", IsWrapped = true)]
    public class QueryInboxDocumentsWithDocumentDateResponse
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public DocumentQueryResponse @return;
    }

    /// <summary>
    /// The type sits in the service namespace, but its child elements are unqualified, like the
    /// request fields.
    /// </summary>
    [XmlType(Namespace = "http://queryinvoiceservice.entegrator.com/")]
    public class UserQueryResponse
    {
        /// <summary>
        /// The value is parsed as an int. A non-numeric value in the reply makes deserialization
        /// throw.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public int queryState { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)]
        public string stateExplanation { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 2)]
        public int userCount { get; set; }
        /// <summary>
        /// The users elements repeat directly under the return element, with no enclosing list
        /// element.
        /// </summary>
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

    [XmlType(Namespace = "http://queryinvoiceservice.entegrator.com/")]
    public class DocumentQueryResponse
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public int queryState { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)]
        public string stateExplanation { get; set; }
        /// <summary>
        /// documentsCount is read separately from the documents array. Nothing here checks that the
        /// two agree.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 2)]
        public int documentsCount { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 3)]
        public int maxRecordIdinList { get; set; }
        /// <summary>
        /// Each documents element becomes one ResponseDocument, in reply order, with no wrapper
        /// element around the list.
        /// </summary>
        [XmlElement("documents", Form = XmlSchemaForm.Unqualified, Order = 4)]
        public ResponseDocument[] documents { get; set; }
    }

    [XmlType(Namespace = "http://queryinvoiceservice.entegrator.com/")]
    public class ResponseDocument
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public string document_uuid { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)]
        public string document_id { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 2)]
        public string document_profile { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 3)]
        public string document_type_code { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 4)]
        public string document_issue_date { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 5)]
        public string source_urn { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 6)]
        public string source_id { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 7)]
        public string source_title { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 8)]
        public string destination_title { get; set; }
        /// <summary>
        /// The currency and the three amounts stay strings. Callers must parse them, using the
        /// service's number format.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 9)]
        public string currency_code { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 10)]
        public string invoice_total { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 11)]
        public string taxExlusiveAmount { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 12)]
        public string taxInclusiveAmount { get; set; }
        /// <summary>
        /// The notes elements repeat directly inside each document.
        /// </summary>
        [XmlElement("notes", Form = XmlSchemaForm.Unqualified, Order = 13)]
        public string[] notes { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 14)]
        public string envelope_uuid { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 15)]
        public string system_creation_time { get; set; }
        /// <summary>
        /// The XmlSerializer reads byte[] as base64Binary, so the Base64 text in the reply arrives
        /// here already decoded to raw bytes.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 16)]
        public byte[] document_content { get; set; }
    }

    /// <summary>
    /// The parameterless base constructor takes its endpoint from the configuration section by the
    /// contract's ConfigurationName. Creating the client fails if no endpoint matches that name or
    /// if more than one endpoint matches it.
    /// </summary>
    public class QueryDocumentWSClient : ClientBase<QueryDocumentWS>, QueryDocumentWS
    {
        public QueryDocumentWSClient()
        {
        }

        /// <summary>
        /// The explicit implementation keeps the request-object form off the class's public
        /// surface. It forwards the whole message to the channel.
        /// </summary>
        QueryUsersResponse QueryDocumentWS.QueryUsers(QueryUsersRequest request)
        {
            return Channel.QueryUsers(request);
        }

        /// <summary>Runs on the calling thread, so the headers of its OperationContextScope apply.</summary>
        public Task<QueryUsersResponse> QueryUsersAsync(string startdate, string finishDate, string vkn_tckn)
        {
            // The call runs synchronously, and Task.FromResult wraps a result that is already
            // there. A fault or a timeout is therefore thrown from this method itself, not when
            // the task is awaited.
            return Task.FromResult(((QueryDocumentWS)this).QueryUsers(new QueryUsersRequest(startdate, finishDate, vkn_tckn)));
        }

        QueryOutboxDocumentResponse QueryDocumentWS.QueryOutboxDocument(QueryOutboxDocumentRequest request)
        {
            return Channel.QueryOutboxDocument(request);
        }

        public DocumentQueryResponse QueryOutboxDocument(string paramType, string parameter, string withXML)
        {
            // The interface cast is needed because the class's own QueryOutboxDocument only takes
            // strings. Only `@return` is handed back, so it is null when the reply has no return
            // element.
            return ((QueryDocumentWS)this).QueryOutboxDocument(new QueryOutboxDocumentRequest(paramType, parameter, withXML)).@return;
        }

        QueryInboxDocumentResponse QueryDocumentWS.QueryInboxDocument(QueryInboxDocumentRequest request)
        {
            return Channel.QueryInboxDocument(request);
        }

        public DocumentQueryResponse QueryInboxDocument(string paramType, string parameter, string withXML)
        {
            // The inbox form has the same shape as the outbox one, and only the wrapper element
            // and the operation differ.
            return ((QueryDocumentWS)this).QueryInboxDocument(new QueryInboxDocumentRequest(paramType, parameter, withXML)).@return;
        }

        QueryInboxDocumentsWithDocumentDateResponse QueryDocumentWS.QueryInboxDocumentsWithDocumentDate(QueryInboxDocumentsWithDocumentDateRequest request)
        {
            return Channel.QueryInboxDocumentsWithDocumentDate(request);
        }

        public DocumentQueryResponse QueryInboxDocumentsWithDocumentDate(string startDate, string endDate, string documentType, string queried, string withXML, string takenFromEntegrator, string minRecordId)
        {
            // The seven strings are passed straight to the request constructor in contract order.
            // Swapping two arguments of the same type compiles but sends the wrong element values.
            return ((QueryDocumentWS)this).QueryInboxDocumentsWithDocumentDate(new QueryInboxDocumentsWithDocumentDateRequest(startDate, endDate, documentType, queried, withXML, takenFromEntegrator, minRecordId)).@return;
        }
    }
}
