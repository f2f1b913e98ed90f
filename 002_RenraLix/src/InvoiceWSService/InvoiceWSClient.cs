/*
 * Defines a WCF client for the integrator's invoice service: a contract with two operations, the
 * wrapped message types that shape their SOAP bodies, the data types sent and received, and a
 * client class. Callers use InvoiceWSClient's string and array overloads. These wrap the argument
 * in a request message, call the channel, and return the response's return member. Wrapper
 * elements use the service namespace, while their child elements carry none.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace RenraLix.InvoiceWSService
{
    /// <summary>
    /// The integrator's e-invoice sending service (SOAP, document/literal, unqualified children); the endpoint comes from Web.config's
    /// system.serviceModel client section.
    /// </summary>
    [ServiceContract(Namespace = "http://invoiceservice.entegrator.com/", ConfigurationName = "InvoiceWSService.InvoiceWS")]
    public interface InvoiceWS
    {
        /// <summary>
        /// An empty Action sends an empty SOAP action, and ReplyAction "*" accepts any reply
        /// action; XmlSerializer shapes the bodies, with SOAP faults supported.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        controlInvoiceXMLResponse controlInvoiceXML(controlInvoiceXMLRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        sendInvoiceResponse sendInvoice(sendInvoiceRequest request);
    }

    [MessageContract(WrapperName = "controlInvoiceXML", WrapperNamespace = "http://invoiceservice.entegrator.com/", IsWrapped = true)]
    public class controlInvoiceXMLRequest
    {
        /// <summary>
        /// Namespace "" with the unqualified form writes invoiceXML without a namespace inside the
        /// qualified wrapper.
        /// </summary>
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

    [MessageContract(WrapperName = "controlInvoiceXMLResponse", WrapperNamespace = "http://invoiceservice.entegrator.com/", IsWrapped = true)]
    public class controlInvoiceXMLResponse
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EntResponse @return;
    }

    [MessageContract(WrapperName = "sendInvoice", WrapperNamespace = "http://invoiceservice.entegrator.com/", IsWrapped = true)]
    public class sendInvoiceRequest
    {
        /// <summary>
        /// Each document in the array becomes one inputDocumentList element.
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

    [MessageContract(WrapperName = "sendInvoiceResponse", WrapperNamespace = "http://invoiceservice.entegrator.com/", IsWrapped = true)]
    public class sendInvoiceResponse
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EntResponse[] @return;
    }

    [XmlType(Namespace = "http://invoiceservice.entegrator.com/")]
    public class InputDocument
    {
        /// <summary>
        /// Order fixes the element sequence; once Order is used, XmlSerializer requires it on every
        /// serialised member of the type.
        /// </summary>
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

    /// <summary>
    /// Per-document answer; callers read code, explanation and cause.
    /// </summary>
    [XmlType(Namespace = "http://invoiceservice.entegrator.com/")]
    public class EntResponse
    {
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

    public class InvoiceWSClient : ClientBase<InvoiceWS>, InvoiceWS
    {
        /// <summary>
        /// With no arguments, ClientBase takes the endpoint from configuration by the contract's
        /// ConfigurationName.
        /// </summary>
        public InvoiceWSClient()
        {
        }

        /// <summary>
        /// The explicit implementations pass the message to the channel unchanged; the public
        /// overloads below build and unpack the messages.
        /// </summary>
        controlInvoiceXMLResponse InvoiceWS.controlInvoiceXML(controlInvoiceXMLRequest request)
        {
            return Channel.controlInvoiceXML(request);
        }

        public EntResponse controlInvoiceXML(string invoiceXML)
        {
            // Wraps the XML string in a request and returns only the response's return value.
            return ((InvoiceWS)this).controlInvoiceXML(new controlInvoiceXMLRequest(invoiceXML)).@return;
        }

        sendInvoiceResponse InvoiceWS.sendInvoice(sendInvoiceRequest request)
        {
            return Channel.sendInvoice(request);
        }

        public EntResponse[] sendInvoice(InputDocument[] inputDocumentList)
        {
            // Sends the whole list in one call and returns the response array.
            return ((InvoiceWS)this).sendInvoice(new sendInvoiceRequest(inputDocumentList)).@return;
        }
    }
}
