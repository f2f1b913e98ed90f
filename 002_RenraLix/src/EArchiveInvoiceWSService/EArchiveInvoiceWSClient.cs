/*
 * Calls a SOAP e-archive invoice service through a WCF client proxy, with three operations:
 * checking an invoice XML, sending a batch of documents, and querying by a parameter. The
 * interface declares the operations. Each request and response class wraps its fields in one
 * element named after the operation, and the data classes map the XML children. The client class
 * forwards each interface call to the WCF channel. Its public overloads build the request wrapper
 * from plain arguments and return only the unwrapped "return" member.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace RenraLix.EArchiveInvoiceWSService
{
    /// <summary>
    /// The integrator's e-archive invoice service (SOAP, document/literal, unqualified children); the endpoint comes from Web.config's
    /// system.serviceModel client section.
    /// </summary>
    [ServiceContract(Namespace = "http://earchiveinvoiceservice.entegrator.com/", ConfigurationName = "EArchiveInvoiceWSService.EArchiveInvoiceWS")]
    public interface EArchiveInvoiceWS
    {
        /// <summary>
        /// An empty Action sends an empty SOAPAction, and ReplyAction "*" accepts a reply with any
        /// action. SupportFaults makes XmlSerializer handle SOAP faults as well as bodies, so every
        /// operation here serializes with XmlSerializer, not DataContractSerializer.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        controlInvoiceXMLResponse controlInvoiceXML(controlInvoiceXMLRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        sendInvoiceResponse sendInvoice(sendInvoiceRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        QueryInvoiceResponse QueryInvoice(QueryInvoiceRequest request);
    }

    /// <summary>
    /// IsWrapped puts the body inside a single controlInvoiceXML element in the service namespace.
    /// Namespace "" together with the Unqualified form leaves each child element in no namespace.
    /// If either setting changes, the element names on the wire change.
    /// </summary>
    [MessageContract(WrapperName = "controlInvoiceXML", WrapperNamespace = "http://earchiveinvoiceservice.entegrator.com/", IsWrapped = true)]
    public class controlInvoiceXMLRequest
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string invoiceXML;

        public controlInvoiceXMLRequest()
        {
        }

        public controlInvoiceXMLRequest(string invoiceXML)
        {
            this.invoiceXML = invoiceXML;
        }
    }

    [MessageContract(WrapperName = "controlInvoiceXMLResponse", WrapperNamespace = "http://earchiveinvoiceservice.entegrator.com/", IsWrapped = true)]
    public class controlInvoiceXMLResponse
    {
        /// <summary>
        /// The @ prefix allows the C# keyword as a field name, so the serialized element is
        /// literally named "return".
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EntResponse @return;
    }

    [MessageContract(WrapperName = "sendInvoice", WrapperNamespace = "http://earchiveinvoiceservice.entegrator.com/", IsWrapped = true)]
    public class sendInvoiceRequest
    {
        /// <summary>
        /// With XmlElement on an array, each InputDocument is written as its own repeated
        /// inputDocumentList element directly under the wrapper, with no container element around
        /// them. A null or empty array sends no such elements.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public InputDocument[] inputDocumentList;

        public sendInvoiceRequest()
        {
        }

        public sendInvoiceRequest(InputDocument[] inputDocumentList)
        {
            this.inputDocumentList = inputDocumentList;
        }
    }

    [MessageContract(WrapperName = "sendInvoiceResponse", WrapperNamespace = "http://earchiveinvoiceservice.entegrator.com/", IsWrapped = true)]
    public class sendInvoiceResponse
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EntResponse[] @return;
    }

    [MessageContract(WrapperName = "QueryInvoice", WrapperNamespace = "http://earchiveinvoiceservice.entegrator.com/", IsWrapped = true)]
    public class QueryInvoiceRequest
    {
        /// <summary>
        /// Order fixes the element sequence as paramType, then parameter, then withXML. withXML is
        /// a string, so the caller supplies its textual value.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string paramType;

        [MessageBodyMember(Namespace = "", Order = 1)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string parameter;

        [MessageBodyMember(Namespace = "", Order = 2)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string withXML;

        public QueryInvoiceRequest()
        {
        }

        public QueryInvoiceRequest(string paramType, string parameter, string withXML)
        {
            this.paramType = paramType;
            this.parameter = parameter;
            this.withXML = withXML;
        }
    }

    [MessageContract(WrapperName = "QueryInvoiceResponse", WrapperNamespace = "http://earchiveinvoiceservice.entegrator.com/", IsWrapped = true)]
    public class QueryInvoiceResponse
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public DocumentQueryResponse @return;
    }

    /// <summary>
    /// XmlSerializer requires Order on every element member once any member has it, so a new
    /// property here needs its own Order value. Otherwise building the serializer throws.
    /// </summary>
    [XmlType(Namespace = "http://earchiveinvoiceservice.entegrator.com/")]
    public class InputDocument
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public string sourceUrn { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)]
        public string destinationUrn { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 2)]
        public string xmlContent { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 3)]
        public string documentUUID { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 4)]
        public string documentId { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 5)]
        public string documentDate { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 6)]
        public string localId { get; set; }
    }

    [XmlType(Namespace = "http://earchiveinvoiceservice.entegrator.com/")]
    public class EntResponse
    {
        /// <summary>
        /// The response spells it documentID, while InputDocument spells it documentId. Element
        /// names are case-sensitive, so each spelling must stay as it is.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public string documentUUID { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)]
        public string documentID { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 2)]
        public string code { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 3)]
        public string explanation { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 4)]
        public string cause { get; set; }
    }

    [XmlType(Namespace = "http://earchiveinvoiceservice.entegrator.com/")]
    public class ResponseDocument
    {
        /// <summary>
        /// The snake_case property names are used unchanged as the XML element names, so renaming a
        /// property renames the element it binds to.
        /// </summary>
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
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 9)]
        public string currency_code { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 10)]
        public string invoice_total { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 11)]
        public string taxExlusiveAmount { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 12)]
        public string taxInclusiveAmount { get; set; }
        /// <summary>
        /// Each string in the array maps to a separate notes element at this position, with no
        /// wrapper element. Missing notes leave the property null or empty.
        /// </summary>
        [XmlElement("notes", Form = XmlSchemaForm.Unqualified, Order = 13)]
        public string[] notes { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 14)]
        public string envelope_uuid { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 15)]
        public string system_creation_time { get; set; }
        /// <summary>
        /// XmlSerializer reads and writes a byte array as base64Binary text, so the element carries
        /// the document bytes base64-encoded.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 16)]
        public byte[] document_content { get; set; }
    }

    /// <summary>
    /// The parameterless base constructor picks the endpoint from configuration by the contract's
    /// ConfigurationName, "EArchiveInvoiceWSService.EArchiveInvoiceWS". It fails if no endpoint, or
    /// more than one endpoint, is configured for that contract.
    /// </summary>
    public class EArchiveInvoiceWSClient : ClientBase<EArchiveInvoiceWS>, EArchiveInvoiceWS
    {
        public EArchiveInvoiceWSClient()
        {
        }

        /// <summary>
        /// The explicit implementation keeps the message-contract overload off the public surface.
        /// Channel is created by ClientBase on first access and reused by later calls on this
        /// instance.
        /// </summary>
        controlInvoiceXMLResponse EArchiveInvoiceWS.controlInvoiceXML(controlInvoiceXMLRequest request)
        {
            return Channel.controlInvoiceXML(request);
        }

        public EntResponse controlInvoiceXML(string invoiceXML)
        {
            // The cast is required because explicit interface members can only be reached through
            // the interface type. The call blocks until the reply arrives, and only the @return
            // member is returned.
            return ((EArchiveInvoiceWS)this).controlInvoiceXML(new controlInvoiceXMLRequest(invoiceXML)).@return;
        }

        sendInvoiceResponse EArchiveInvoiceWS.sendInvoice(sendInvoiceRequest request)
        {
            return Channel.sendInvoice(request);
        }

        public EntResponse[] sendInvoice(InputDocument[] inputDocumentList)
        {
            // The result holds the EntResponse entries the service returns for the batch, taken
            // from the @return array.
            return ((EArchiveInvoiceWS)this).sendInvoice(new sendInvoiceRequest(inputDocumentList)).@return;
        }

        QueryInvoiceResponse EArchiveInvoiceWS.QueryInvoice(QueryInvoiceRequest request)
        {
            return Channel.QueryInvoice(request);
        }

        /// <summary>
        /// All three arguments are passed through unchanged into QueryInvoiceRequest, in the
        /// element order its Order values fix.
        /// </summary>
        public DocumentQueryResponse QueryInvoice(string paramType, string parameter, string withXML)
        {
            return ((EArchiveInvoiceWS)this).QueryInvoice(new QueryInvoiceRequest(paramType, parameter, withXML)).@return;
        }
    }
}
