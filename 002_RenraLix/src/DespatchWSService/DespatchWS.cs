/*
 * Defines the WCF client side of a SOAP e-despatch service: every operation comes as a blocking
 * method and a Task-returning twin, takes one request message class and returns one response
 * message class. XmlSerializer turns those classes, and the plain data types at the end, into XML.
 * A request becomes a single wrapper element named after the operation in the service namespace,
 * holding unqualified children in their Order, and a reply is read back into a field named return.
 * No type keeps state between calls; a caller fills a request, calls the operation and reads the
 * reply's return field.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace RenraLix.DespatchWSService
{
    /// <summary>
    /// The integrator's e-despatch service (SOAP, document/literal, unqualified children), as
    /// DespatchWSClient calls it; the endpoint comes from Web.config's system.serviceModel client
    /// section.
    /// </summary>
    [ServiceContract(Namespace = "http://despatchservice.entegrator.com/", ConfigurationName = "DespatchWSService.DespatchWS")]
    public interface DespatchWS
    {
        /// <summary>
        /// Each operation here sends an empty SOAP action and names no fixed reply action, so only
        /// the body's wrapper element, here sendDespatch, tells the operations apart.
        /// XmlSerializerFormat makes WCF use XmlSerializer instead of the data contract serializer
        /// for these messages, and SupportFaults = true makes it read SOAP fault details with
        /// XmlSerializer too.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        sendDespatchResponse sendDespatch(sendDespatchRequest request);

        /// <summary>
        /// WCF pairs this Task-returning method with sendDespatch by name, so both are one
        /// operation and produce the same message. A transport error or SOAP fault surfaces when
        /// the Task is awaited instead of as a thrown call.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<sendDespatchResponse> sendDespatchAsync(sendDespatchRequest request);

        /// <summary>
        /// Takes an empty request and returns a single UserQueryResponse, whereas the send
        /// operations return EntResponse arrays.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        getCustomerGBListResponse getCustomerGBList(getCustomerGBListRequest request);

        /// <summary>
        /// Awaitable twin of getCustomerGBList, sharing its wrapper names and reply type.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<getCustomerGBListResponse> getCustomerGBListAsync(getCustomerGBListRequest request);

        /// <summary>
        /// Identical in shape to getCustomerGBList, an empty request and one UserQueryResponse, but
        /// sent under the getCustomerPKList wrapper, so it is a separate operation on the wire.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        getCustomerPKListResponse getCustomerPKList(getCustomerPKListRequest request);

        /// <summary>
        /// Awaitable twin of getCustomerPKList.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<getCustomerPKListResponse> getCustomerPKListAsync(getCustomerPKListRequest request);

        /// <summary>
        /// Sends one documentType string and reads an XsltListResponse. That type declares no
        /// members, so any child elements inside the reply's return element are skipped while
        /// reading.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        GetXsltListResponse GetXsltList(GetXsltListRequest request);

        /// <summary>
        /// Like every Async method here, WCF loads it together with its blocking twin as one
        /// operation, so the two must keep alike attributes.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetXsltListResponse> GetXsltListAsync(GetXsltListRequest request);

        /// <summary>
        /// Sends one UploadXsltPayload and gets a single EntResponse; a null payload writes no
        /// uploadXsltPayload child at all.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        UploadXsltResponse UploadXslt(UploadXsltRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<UploadXsltResponse> UploadXsltAsync(UploadXsltRequest request);

        /// <summary>
        /// Identifies its target only by the xsltName string and returns a single EntResponse, the
        /// same reply type as UploadXslt.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        DeleteXsltResponse DeleteXslt(DeleteXsltRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<DeleteXsltResponse> DeleteXsltAsync(DeleteXsltRequest request);

        /// <summary>
        /// Sends the whole PrefixCode array in one call and reads back a PrefixCodeResponse array
        /// built from however many return elements the reply holds.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        addPrefixListResponse addPrefixList(addPrefixListRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<addPrefixListResponse> addPrefixListAsync(addPrefixListRequest request);

        /// <summary>
        /// Same array-in, PrefixCodeResponse-array-out shape as addPrefixList, with
        /// PrefixCodeStatus elements in place of PrefixCode.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        setPrefixStatusListResponse setPrefixStatusList(setPrefixStatusListRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<setPrefixStatusListResponse> setPrefixStatusListAsync(setPrefixStatusListRequest request);

        /// <summary>
        /// Takes the same single xsltName string as DeleteXslt and returns one EntResponse; only
        /// the wrapper names differ.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        SetDefaultXsltResponse SetDefaultXslt(SetDefaultXsltRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<SetDefaultXsltResponse> SetDefaultXsltAsync(SetDefaultXsltRequest request);

        /// <summary>
        /// Sends four ordered children, despatchUUID, responseCode, receiptAdviceNote and
        /// selectedPrefix, and reads an EntResponse array. updateAppResponse uses the identical
        /// request layout under its own wrapper.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        sendAppResponseResponse sendAppResponse(sendAppResponseRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<sendAppResponseResponse> sendAppResponseAsync(sendAppResponseRequest request);

        /// <summary>
        /// Passes draft XML as text together with previewType and the addDraftWatermark flag, and
        /// gets one EntResponse back. The flag is a plain bool, so it is always sent, as false when
        /// left unset.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        GetDraftDocumentPreviewResponse GetDraftDocumentPreview(GetDraftDocumentPreviewRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetDraftDocumentPreviewResponse> GetDraftDocumentPreviewAsync(GetDraftDocumentPreviewRequest request);

        /// <summary>
        /// Request and reply match sendDespatch, an InputDocument array in and an EntResponse array
        /// out, so the same document objects can be passed to either.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        sendSignedDespatchResponse sendSignedDespatch(sendSignedDespatchRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<sendSignedDespatchResponse> sendSignedDespatchAsync(sendSignedDespatchRequest request);

        /// <summary>
        /// Also takes InputDocument objects with an unchanged shape, so documentId is still written
        /// whenever it is set.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        sendDespatchWithoutDocumentIdResponse sendDespatchWithoutDocumentId(sendDespatchWithoutDocumentIdRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<sendDespatchWithoutDocumentIdResponse> sendDespatchWithoutDocumentIdAsync(sendDespatchWithoutDocumentIdRequest request);

        /// <summary>
        /// Same InputDocument array and EntResponse array as sendDespatch, under the updateDespatch
        /// wrapper.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        updateDespatchResponse updateDespatch(updateDespatchRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<updateDespatchResponse> updateDespatchAsync(updateDespatchRequest request);

        /// <summary>
        /// Sends InputDocument objects too, so this operation uses the same document type as the
        /// despatch operations.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        sendReceiptAdviceResponse sendReceiptAdvice(sendReceiptAdviceRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<sendReceiptAdviceResponse> sendReceiptAdviceAsync(sendReceiptAdviceRequest request);

        /// <summary>
        /// Mirrors sendReceiptAdvice in both message shapes, differing only in wrapper names.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        updateReceiptAdviceResponse updateReceiptAdvice(updateReceiptAdviceRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<updateReceiptAdviceResponse> updateReceiptAdviceAsync(updateReceiptAdviceRequest request);

        /// <summary>
        /// Passes a complete XML document as one string, so XmlSerializer escapes its markup as
        /// character data rather than nesting it as elements. The reply is a single EntResponse.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        controlDespatchXMLResponse controlDespatchXML(controlDespatchXMLRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<controlDespatchXMLResponse> controlDespatchXMLAsync(controlDespatchXMLRequest request);

        /// <summary>
        /// Same string-in, EntResponse-out shape as controlDespatchXML, with receiptAdviceXML as
        /// the one child.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        controlReceiptAdviceXMLResponse controlReceiptAdviceXML(controlReceiptAdviceXMLRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<controlReceiptAdviceXMLResponse> controlReceiptAdviceXMLAsync(controlReceiptAdviceXMLRequest request);

        /// <summary>
        /// Sends one vkn_tckn string and reads a single CreditInfo from the return child.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        getCustomerCreditCountResponse getCustomerCreditCount(getCustomerCreditCountRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<getCustomerCreditCountResponse> getCustomerCreditCountAsync(getCustomerCreditCountRequest request);

        /// <summary>
        /// Same request and reply types as getCustomerCreditCount, under different wrapper names.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        getCustomerCreditSpaceResponse getCustomerCreditSpace(getCustomerCreditSpaceRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<getCustomerCreditSpaceResponse> getCustomerCreditSpaceAsync(getCustomerCreditSpaceRequest request);

        /// <summary>
        /// Sends one flagSetter element and returns one EntResponse.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        setDocumentFlagResponse setDocumentFlag(setDocumentFlagRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<setDocumentFlagResponse> setDocumentFlagAsync(setDocumentFlagRequest request);

        /// <summary>
        /// Takes the same vkn_tckn string as the two credit queries, but returns a CreditAction
        /// array rather than one CreditInfo.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        getCreditActionsforCustomerResponse getCreditActionsforCustomer(getCreditActionsforCustomerRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<getCreditActionsforCustomerResponse> getCreditActionsforCustomerAsync(getCreditActionsforCustomerRequest request);

        /// <summary>
        /// Sends a documentType string, as GetXsltList does, and reads a DocumentQueryResponse, the
        /// type that carries ResponseDocument entries and a documentsCount.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        getPrefixListResponse getPrefixList(getPrefixListRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<getPrefixListResponse> getPrefixListAsync(getPrefixListRequest request);

        /// <summary>
        /// Request fields and their order match sendAppResponse, and the reply is likewise an
        /// EntResponse array.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        updateAppResponseResponse updateAppResponse(updateAppResponseRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<updateAppResponseResponse> updateAppResponseAsync(updateAppResponseRequest request);

        /// <summary>
        /// Sends a string array of UUIDs, each as its own uuidList element, and reads one
        /// EntResponse for the whole call rather than an array.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        ResendDocumentResponse ResendDocument(ResendDocumentRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<ResendDocumentResponse> ResendDocumentAsync(ResendDocumentRequest request);
    }

    /// <summary>
    /// IsWrapped, with WrapperName and WrapperNamespace, puts the whole body inside one
    /// sendDespatch element in the service namespace; the operation's name on the wire comes only
    /// from this wrapper.
    /// </summary>
    [MessageContract(WrapperName = "sendDespatch", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class sendDespatchRequest
    {
        /// <summary>
        /// Namespace "" and the unqualified form write the child with no namespace. Being an array
        /// under XmlElement, it flattens: two InputDocument objects become two sibling
        /// inputDocumentList elements directly in sendDespatch, with no enclosing list element.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public InputDocument[] inputDocumentList;

        /// <summary>
        /// Leaves inputDocumentList null. A null array writes no child, so the body is an empty
        /// sendDespatch element.
        /// </summary>
        public sendDespatchRequest()
        {
        }

        /// <summary>
        /// Keeps a reference to the caller's array, so the contents the array has at send time are
        /// what get serialized.
        /// </summary>
        public sendDespatchRequest(InputDocument[] inputDocumentList)
        {
            this.inputDocumentList = inputDocumentList;
        }
    }

    /// <summary>
    /// Reply wrapper; XmlSerializer reads the children of sendDespatchResponse into the field
    /// below.
    /// </summary>
    [MessageContract(WrapperName = "sendDespatchResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class sendDespatchResponse
    {
        /// <summary>
        /// The @ prefix lets the field use the keyword return as its name, matching the reply
        /// element. Each return element read becomes one EntResponse, in the order the reply lists
        /// them.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EntResponse[] @return;
    }

    /// <summary>
    /// Has no members, so the body is only an empty getCustomerGBList element.
    /// </summary>
    [MessageContract(WrapperName = "getCustomerGBList", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class getCustomerGBListRequest
    {
    }

    /// <summary>
    /// Reply wrapper whose one child is read into a single object rather than an array.
    /// </summary>
    [MessageContract(WrapperName = "getCustomerGBListResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class getCustomerGBListResponse
    {
        /// <summary>
        /// If the reply carries no return child, the field stays null, so callers reading userCount
        /// or users must check it first.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public UserQueryResponse @return;
    }

    /// <summary>
    /// Empty like getCustomerGBListRequest, differing only in the wrapper name.
    /// </summary>
    [MessageContract(WrapperName = "getCustomerPKList", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class getCustomerPKListRequest
    {
    }

    [MessageContract(WrapperName = "getCustomerPKListResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class getCustomerPKListResponse
    {
        /// <summary>
        /// Same single UserQueryResponse field as getCustomerGBListResponse, read from
        /// getCustomerPKListResponse.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public UserQueryResponse @return;
    }

    /// <summary>
    /// Wraps one documentType string in a GetXsltList element.
    /// </summary>
    [MessageContract(WrapperName = "GetXsltList", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class GetXsltListRequest
    {
        /// <summary>
        /// A null string writes no documentType element at all, because XmlSerializer omits null
        /// references on elements that are not marked nillable.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string documentType;

        /// <summary>
        /// Leaves documentType null, so a request built this way goes out with no child inside
        /// GetXsltList.
        /// </summary>
        public GetXsltListRequest()
        {
        }

        public GetXsltListRequest(string documentType)
        {
            this.documentType = documentType;
        }
    }

    [MessageContract(WrapperName = "GetXsltListResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class GetXsltListResponse
    {
        /// <summary>
        /// One XsltListResponse read from the return child, with nothing on it the caller can
        /// inspect, since its type declares no members.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public XsltListResponse @return;
    }

    [MessageContract(WrapperName = "UploadXslt", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class UploadXsltRequest
    {
        /// <summary>
        /// An UploadXsltPayload instance writes as an empty uploadXsltPayload element, while null
        /// writes nothing.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public UploadXsltPayload uploadXsltPayload;

        public UploadXsltRequest()
        {
        }

        public UploadXsltRequest(UploadXsltPayload uploadXsltPayload)
        {
            this.uploadXsltPayload = uploadXsltPayload;
        }
    }

    [MessageContract(WrapperName = "UploadXsltResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class UploadXsltResponse
    {
        /// <summary>
        /// A single EntResponse, so the reply carries one code, explanation and cause for the whole
        /// upload.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EntResponse @return;
    }

    [MessageContract(WrapperName = "DeleteXslt", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class DeleteXsltRequest
    {
        /// <summary>
        /// DeleteXslt identifies its target only through this string.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string xsltName;

        public DeleteXsltRequest()
        {
        }

        public DeleteXsltRequest(string xsltName)
        {
            this.xsltName = xsltName;
        }
    }

    [MessageContract(WrapperName = "DeleteXsltResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class DeleteXsltResponse
    {
        /// <summary>
        /// One EntResponse, read from the return child of DeleteXsltResponse.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EntResponse @return;
    }

    [MessageContract(WrapperName = "addPrefixList", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class addPrefixListRequest
    {
        /// <summary>
        /// Flattens like inputDocumentList: each PrefixCode becomes one prefixList element, and an
        /// empty array writes none.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public PrefixCode[] prefixList;

        public addPrefixListRequest()
        {
        }

        public addPrefixListRequest(PrefixCode[] prefixList)
        {
            this.prefixList = prefixList;
        }
    }

    [MessageContract(WrapperName = "addPrefixListResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class addPrefixListResponse
    {
        /// <summary>
        /// Each return element becomes one PrefixCodeResponse; the array's length follows the
        /// reply, not the request.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public PrefixCodeResponse[] @return;
    }

    [MessageContract(WrapperName = "setPrefixStatusList", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class setPrefixStatusListRequest
    {
        /// <summary>
        /// Flattened the same way, one prefixCodeStatusList element per PrefixCodeStatus.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public PrefixCodeStatus[] prefixCodeStatusList;

        public setPrefixStatusListRequest()
        {
        }

        public setPrefixStatusListRequest(PrefixCodeStatus[] prefixCodeStatusList)
        {
            this.prefixCodeStatusList = prefixCodeStatusList;
        }
    }

    [MessageContract(WrapperName = "setPrefixStatusListResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class setPrefixStatusListResponse
    {
        /// <summary>
        /// Same PrefixCodeResponse array as addPrefixListResponse.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public PrefixCodeResponse[] @return;
    }

    [MessageContract(WrapperName = "SetDefaultXslt", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class SetDefaultXsltRequest
    {
        /// <summary>
        /// Same single xsltName string as DeleteXsltRequest, under the SetDefaultXslt wrapper.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string xsltName;

        public SetDefaultXsltRequest()
        {
        }

        public SetDefaultXsltRequest(string xsltName)
        {
            this.xsltName = xsltName;
        }
    }

    [MessageContract(WrapperName = "SetDefaultXsltResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class SetDefaultXsltResponse
    {
        /// <summary>
        /// A single EntResponse, as for the other XSLT operations.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EntResponse @return;
    }

    /// <summary>
    /// Wraps four children in the sendAppResponse element, written in their Order from 0 to 3.
    /// </summary>
    [MessageContract(WrapperName = "sendAppResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class sendAppResponseRequest
    {
        /// <summary>
        /// Order 0, so despatchUUID is written first; when null it is left out and responseCode
        /// becomes the first child.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string despatchUUID;

        /// <summary>
        /// A non-nullable enum is always written. A request from the parameterless constructor
        /// therefore sends KABUL, the enum's first member and value 0, unless responseCode is set.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 1)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public responseCode responseCode;

        /// <summary>
        /// Optional text; left null, it is simply not sent.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 2)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string receiptAdviceNote;

        /// <summary>
        /// Order 3, so selectedPrefix is always the last child when present.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 3)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string selectedPrefix;

        /// <summary>
        /// Leaves the three strings null and responseCode at KABUL.
        /// </summary>
        public sendAppResponseRequest()
        {
        }

        /// <summary>
        /// Sets all four members at once; the argument order matches the wire Order.
        /// </summary>
        public sendAppResponseRequest(string despatchUUID, responseCode responseCode, string receiptAdviceNote, string selectedPrefix)
        {
            this.despatchUUID = despatchUUID;
            this.responseCode = responseCode;
            this.receiptAdviceNote = receiptAdviceNote;
            this.selectedPrefix = selectedPrefix;
        }
    }

    [MessageContract(WrapperName = "sendAppResponseResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class sendAppResponseResponse
    {
        /// <summary>
        /// An EntResponse array, flattened like the one in sendDespatchResponse.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EntResponse[] @return;
    }

    [MessageContract(WrapperName = "GetDraftDocumentPreview", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class GetDraftDocumentPreviewRequest
    {
        /// <summary>
        /// The draft XML travels as escaped text inside xmlContent, not as nested elements.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string xmlContent;

        /// <summary>
        /// previewType is free text; nothing here restricts its values.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 1)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string previewType;

        /// <summary>
        /// A bool field always serializes, as true or false, unlike the string members that drop
        /// out when null.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 2)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool addDraftWatermark;

        public GetDraftDocumentPreviewRequest()
        {
        }

        public GetDraftDocumentPreviewRequest(string xmlContent, string previewType, bool addDraftWatermark)
        {
            this.xmlContent = xmlContent;
            this.previewType = previewType;
            this.addDraftWatermark = addDraftWatermark;
        }
    }

    [MessageContract(WrapperName = "GetDraftDocumentPreviewResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class GetDraftDocumentPreviewResponse
    {
        /// <summary>
        /// One EntResponse for the preview request.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EntResponse @return;
    }

    [MessageContract(WrapperName = "sendSignedDespatch", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class sendSignedDespatchRequest
    {
        /// <summary>
        /// Same flattened InputDocument array as sendDespatchRequest, under the sendSignedDespatch
        /// wrapper.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public InputDocument[] inputDocumentList;

        public sendSignedDespatchRequest()
        {
        }

        public sendSignedDespatchRequest(InputDocument[] inputDocumentList)
        {
            this.inputDocumentList = inputDocumentList;
        }
    }

    [MessageContract(WrapperName = "sendSignedDespatchResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class sendSignedDespatchResponse
    {
        /// <summary>
        /// One EntResponse per return element in the reply.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EntResponse[] @return;
    }

    [MessageContract(WrapperName = "sendDespatchWithoutDocumentId", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class sendDespatchWithoutDocumentIdRequest
    {
        /// <summary>
        /// Flattened InputDocument array again; each document becomes one inputDocumentList
        /// element.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public InputDocument[] inputDocumentList;

        public sendDespatchWithoutDocumentIdRequest()
        {
        }

        public sendDespatchWithoutDocumentIdRequest(InputDocument[] inputDocumentList)
        {
            this.inputDocumentList = inputDocumentList;
        }
    }

    [MessageContract(WrapperName = "sendDespatchWithoutDocumentIdResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class sendDespatchWithoutDocumentIdResponse
    {
        /// <summary>
        /// EntResponse array read from sendDespatchWithoutDocumentIdResponse.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EntResponse[] @return;
    }

    [MessageContract(WrapperName = "updateDespatch", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class updateDespatchRequest
    {
        /// <summary>
        /// Same flattened InputDocument array, inside updateDespatch.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public InputDocument[] inputDocumentList;

        public updateDespatchRequest()
        {
        }

        public updateDespatchRequest(InputDocument[] inputDocumentList)
        {
            this.inputDocumentList = inputDocumentList;
        }
    }

    [MessageContract(WrapperName = "updateDespatchResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class updateDespatchResponse
    {
        /// <summary>
        /// EntResponse array, one entry per return element.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EntResponse[] @return;
    }

    [MessageContract(WrapperName = "sendReceiptAdvice", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class sendReceiptAdviceRequest
    {
        /// <summary>
        /// InputDocument array, flattened like the despatch requests.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public InputDocument[] inputDocumentList;

        public sendReceiptAdviceRequest()
        {
        }

        public sendReceiptAdviceRequest(InputDocument[] inputDocumentList)
        {
            this.inputDocumentList = inputDocumentList;
        }
    }

    [MessageContract(WrapperName = "sendReceiptAdviceResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class sendReceiptAdviceResponse
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EntResponse[] @return;
    }

    [MessageContract(WrapperName = "updateReceiptAdvice", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class updateReceiptAdviceRequest
    {
        /// <summary>
        /// Same InputDocument array as sendReceiptAdviceRequest, inside updateReceiptAdvice.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public InputDocument[] inputDocumentList;

        public updateReceiptAdviceRequest()
        {
        }

        public updateReceiptAdviceRequest(InputDocument[] inputDocumentList)
        {
            this.inputDocumentList = inputDocumentList;
        }
    }

    [MessageContract(WrapperName = "updateReceiptAdviceResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class updateReceiptAdviceResponse
    {
        /// <summary>
        /// EntResponse array read from updateReceiptAdviceResponse.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EntResponse[] @return;
    }

    [MessageContract(WrapperName = "controlDespatchXML", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class controlDespatchXMLRequest
    {
        /// <summary>
        /// despatchXML carries the whole document as one escaped string.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string despatchXML;

        public controlDespatchXMLRequest()
        {
        }

        public controlDespatchXMLRequest(string despatchXML)
        {
            this.despatchXML = despatchXML;
        }
    }

    [MessageContract(WrapperName = "controlDespatchXMLResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class controlDespatchXMLResponse
    {
        /// <summary>
        /// A single EntResponse rather than an array.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EntResponse @return;
    }

    [MessageContract(WrapperName = "controlReceiptAdviceXML", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class controlReceiptAdviceXMLRequest
    {
        /// <summary>
        /// receiptAdviceXML carries the whole document as one escaped string, like despatchXML.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string receiptAdviceXML;

        public controlReceiptAdviceXMLRequest()
        {
        }

        public controlReceiptAdviceXMLRequest(string receiptAdviceXML)
        {
            this.receiptAdviceXML = receiptAdviceXML;
        }
    }

    [MessageContract(WrapperName = "controlReceiptAdviceXMLResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class controlReceiptAdviceXMLResponse
    {
        /// <summary>
        /// A single EntResponse, as for controlDespatchXML.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EntResponse @return;
    }

    [MessageContract(WrapperName = "getCustomerCreditCount", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class getCustomerCreditCountRequest
    {
        /// <summary>
        /// vkn_tckn is sent as a string, so leading zeros and any length pass through unchanged.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string vkn_tckn;

        public getCustomerCreditCountRequest()
        {
        }

        public getCustomerCreditCountRequest(string vkn_tckn)
        {
            this.vkn_tckn = vkn_tckn;
        }
    }

    [MessageContract(WrapperName = "getCustomerCreditCountResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class getCustomerCreditCountResponse
    {
        /// <summary>
        /// Read into one CreditInfo; that type declares no members, so the object carries nothing
        /// from the reply.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public CreditInfo @return;
    }

    [MessageContract(WrapperName = "getCustomerCreditSpace", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class getCustomerCreditSpaceRequest
    {
        /// <summary>
        /// Same vkn_tckn string as getCustomerCreditCountRequest.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string vkn_tckn;

        public getCustomerCreditSpaceRequest()
        {
        }

        public getCustomerCreditSpaceRequest(string vkn_tckn)
        {
            this.vkn_tckn = vkn_tckn;
        }
    }

    [MessageContract(WrapperName = "getCustomerCreditSpaceResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class getCustomerCreditSpaceResponse
    {
        /// <summary>
        /// One CreditInfo, as in getCustomerCreditCountResponse.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public CreditInfo @return;
    }

    [MessageContract(WrapperName = "setDocumentFlag", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class setDocumentFlagRequest
    {
        /// <summary>
        /// The member name matches its type name. An instance writes an empty flagSetter element,
        /// and null writes none.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public flagSetter flagSetter;

        public setDocumentFlagRequest()
        {
        }

        public setDocumentFlagRequest(flagSetter flagSetter)
        {
            this.flagSetter = flagSetter;
        }
    }

    [MessageContract(WrapperName = "setDocumentFlagResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class setDocumentFlagResponse
    {
        /// <summary>
        /// A single EntResponse for the flag request.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EntResponse @return;
    }

    [MessageContract(WrapperName = "getCreditActionsforCustomer", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class getCreditActionsforCustomerRequest
    {
        /// <summary>
        /// Same vkn_tckn string as the two credit requests.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string vkn_tckn;

        public getCreditActionsforCustomerRequest()
        {
        }

        public getCreditActionsforCustomerRequest(string vkn_tckn)
        {
            this.vkn_tckn = vkn_tckn;
        }
    }

    [MessageContract(WrapperName = "getCreditActionsforCustomerResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class getCreditActionsforCustomerResponse
    {
        /// <summary>
        /// Flattened array: each return element becomes one CreditAction.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public CreditAction[] @return;
    }

    [MessageContract(WrapperName = "getPrefixList", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class getPrefixListRequest
    {
        /// <summary>
        /// documentType as a single string, as in GetXsltListRequest.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string documentType;

        public getPrefixListRequest()
        {
        }

        public getPrefixListRequest(string documentType)
        {
            this.documentType = documentType;
        }
    }

    [MessageContract(WrapperName = "getPrefixListResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class getPrefixListResponse
    {
        /// <summary>
        /// A DocumentQueryResponse, the type that carries ResponseDocument items.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public DocumentQueryResponse @return;
    }

    /// <summary>
    /// Same four members and Order as sendAppResponseRequest; only the wrapper names differ.
    /// </summary>
    [MessageContract(WrapperName = "updateAppResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class updateAppResponseRequest
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string despatchUUID;

        /// <summary>
        /// Also a non-nullable enum, so KABUL is sent if this member is never set.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 1)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public responseCode responseCode;

        [MessageBodyMember(Namespace = "", Order = 2)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string receiptAdviceNote;

        [MessageBodyMember(Namespace = "", Order = 3)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string selectedPrefix;

        public updateAppResponseRequest()
        {
        }

        /// <summary>
        /// Argument order matches the wire Order, as in sendAppResponseRequest.
        /// </summary>
        public updateAppResponseRequest(string despatchUUID, responseCode responseCode, string receiptAdviceNote, string selectedPrefix)
        {
            this.despatchUUID = despatchUUID;
            this.responseCode = responseCode;
            this.receiptAdviceNote = receiptAdviceNote;
            this.selectedPrefix = selectedPrefix;
        }
    }

    [MessageContract(WrapperName = "updateAppResponseResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class updateAppResponseResponse
    {
        /// <summary>
        /// EntResponse array, flattened like the other array replies.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EntResponse[] @return;
    }

    [MessageContract(WrapperName = "ResendDocument", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class ResendDocumentRequest
    {
        /// <summary>
        /// Each UUID becomes its own uuidList element; a list of three gives three uuidList
        /// siblings inside ResendDocument.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string[] uuidList;

        public ResendDocumentRequest()
        {
        }

        /// <summary>
        /// Keeps the caller's array reference, so its contents at send time are what get written.
        /// </summary>
        public ResendDocumentRequest(string[] uuidList)
        {
            this.uuidList = uuidList;
        }
    }

    [MessageContract(WrapperName = "ResendDocumentResponse", WrapperNamespace = "http://despatchservice.entegrator.com/", IsWrapped = true)]
    public class ResendDocumentResponse
    {
        /// <summary>
        /// One EntResponse for the whole request, whatever the number of UUIDs sent.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EntResponse @return;
    }

    /// <summary>
    /// XmlType places InputDocument in the service namespace, yet each child is unqualified, so the
    /// element names below appear with no namespace.
    /// </summary>
    [XmlType(Namespace = "http://despatchservice.entegrator.com/")]
    public class InputDocument
    {
        /// <summary>
        /// Every element here gives an Order. XmlSerializer throws when only some serialized
        /// members of a class set Order, so a new property needs one too, after 6 to keep the
        /// present sequence.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public string sourceUrn { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)]
        public string destinationUrn { get; set; }
        /// <summary>
        /// Holds the document XML as a string, escaped as text when sent.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 2)]
        public string xmlContent { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 3)]
        public string documentUUID { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 4)]
        public string documentId { get; set; }
        /// <summary>
        /// A string rather than DateTime, so the date goes out in exactly the format the caller
        /// writes.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 5)]
        public string documentDate { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 6)]
        public string localId { get; set; }
    }

    /// <summary>
    /// Result entry returned by most operations. Its fields are plain strings, so the reply's code
    /// arrives as text and nothing here interprets it.
    /// </summary>
    [XmlType(Namespace = "http://despatchservice.entegrator.com/")]
    public class EntResponse
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public string documentUUID { get; set; }
        /// <summary>
        /// documentID has a capital ID, while InputDocument uses documentId; each element name
        /// follows its property name exactly.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)]
        public string documentID { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 2)]
        public string code { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 3)]
        public string explanation { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 4)]
        public string cause { get; set; }
    }

    /// <summary>
    /// Reply of the two customer list queries: a query state, its text, a count and the users
    /// themselves.
    /// </summary>
    [XmlType(Namespace = "http://despatchservice.entegrator.com/")]
    public class UserQueryResponse
    {
        /// <summary>
        /// An int, so a missing queryState element reads as 0, the same as a sent 0.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public int queryState { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)]
        public string stateExplanation { get; set; }
        /// <summary>
        /// Read independently of users, so nothing checks that it equals users.Length.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 2)]
        public int userCount { get; set; }
        /// <summary>
        /// Flattened: each users element becomes one ResponseUser, the explicit name users matching
        /// the property.
        /// </summary>
        [XmlElement("users", Form = XmlSchemaForm.Unqualified, Order = 3)]
        public ResponseUser[] users { get; set; }
    }

    /// <summary>
    /// One user entry; all six fields are strings taken as the reply writes them.
    /// </summary>
    [XmlType(Namespace = "http://despatchservice.entegrator.com/")]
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
        /// <summary>
        /// Both timestamps are strings, kept in whatever format the reply uses.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 4)]
        public string ilkKayitZamani { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 5)]
        public string etiketKayitZamani { get; set; }
    }

    /// <summary>
    /// Query reply used by getPrefixList; its first two fields match UserQueryResponse.
    /// </summary>
    [XmlType(Namespace = "http://despatchservice.entegrator.com/")]
    public class DocumentQueryResponse
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public int queryState { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)]
        public string stateExplanation { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 2)]
        public int documentsCount { get; set; }
        /// <summary>
        /// maxRecordIdinList is an int, so when absent it reads as 0.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 3)]
        public int maxRecordIdinList { get; set; }
        /// <summary>
        /// Flattened: each documents element becomes one ResponseDocument.
        /// </summary>
        [XmlElement("documents", Form = XmlSchemaForm.Unqualified, Order = 4)]
        public ResponseDocument[] documents { get; set; }
    }

    /// <summary>
    /// One document entry with seventeen ordered elements, from document_uuid at 0 to
    /// document_content at 16.
    /// </summary>
    [XmlType(Namespace = "http://despatchservice.entegrator.com/")]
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
        /// <summary>
        /// The issue date is a string, kept in the reply's own format.
        /// </summary>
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
        /// <summary>
        /// invoice_total and the two amounts after it are strings, so parsing them, decimal
        /// separator included, is left to the caller.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 10)]
        public string invoice_total { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 11)]
        public string taxExlusiveAmount { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 12)]
        public string taxInclusiveAmount { get; set; }
        /// <summary>
        /// Flattened string array; each notes element adds one entry.
        /// </summary>
        [XmlElement("notes", Form = XmlSchemaForm.Unqualified, Order = 13)]
        public string[] notes { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 14)]
        public string envelope_uuid { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 15)]
        public string system_creation_time { get; set; }
        /// <summary>
        /// XmlSerializer maps byte[] to base64Binary, decoding the element's base64 text into raw
        /// bytes when read.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 16)]
        public byte[] document_content { get; set; }
    }

    /// <summary>
    /// Declares no members, so it serializes as an empty element in the service namespace.
    /// </summary>
    [XmlType(Namespace = "http://despatchservice.entegrator.com/")]
    public class XsltListResponse
    {
    }

    /// <summary>
    /// No members; written as an empty element when set on UploadXsltRequest.
    /// </summary>
    [XmlType(Namespace = "http://despatchservice.entegrator.com/")]
    public class UploadXsltPayload
    {
    }

    /// <summary>
    /// No members; each array entry in addPrefixListRequest writes as an empty prefixList element.
    /// </summary>
    [XmlType(Namespace = "http://despatchservice.entegrator.com/")]
    public class PrefixCode
    {
    }

    /// <summary>
    /// No members; each entry writes as an empty prefixCodeStatusList element.
    /// </summary>
    [XmlType(Namespace = "http://despatchservice.entegrator.com/")]
    public class PrefixCodeStatus
    {
    }

    /// <summary>
    /// No members; each return element read yields one empty object.
    /// </summary>
    [XmlType(Namespace = "http://despatchservice.entegrator.com/")]
    public class PrefixCodeResponse
    {
    }

    /// <summary>
    /// No members; shared by the two credit replies.
    /// </summary>
    [XmlType(Namespace = "http://despatchservice.entegrator.com/")]
    public class CreditInfo
    {
    }

    /// <summary>
    /// No members; used as the single child of setDocumentFlagRequest.
    /// </summary>
    [XmlType(Namespace = "http://despatchservice.entegrator.com/")]
    public class flagSetter
    {
    }

    /// <summary>
    /// No members; one empty object per return element of getCreditActionsforCustomer.
    /// </summary>
    [XmlType(Namespace = "http://despatchservice.entegrator.com/")]
    public class CreditAction
    {
    }

    /// <summary>
    /// XmlSerializer writes an enum by member name, so the wire text is KABUL or RED. Renaming a
    /// member changes the text sent, and reading any other text throws.
    /// </summary>
    [XmlType(Namespace = "http://despatchservice.entegrator.com/")]
    public enum responseCode
    {
        /// <summary>
        /// Value 0, and so the default of every unset responseCode field.
        /// </summary>
        KABUL,
        /// <summary>
        /// Value 1, written as the text RED.
        /// </summary>
        RED
    }
}
