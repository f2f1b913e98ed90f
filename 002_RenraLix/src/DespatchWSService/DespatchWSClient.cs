namespace RenraLix.DespatchWSService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class DespatchWSClient : System.ServiceModel.ClientBase<DespatchWS>, DespatchWS {
        
        public DespatchWSClient() {
        }
        
        public DespatchWSClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public DespatchWSClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public DespatchWSClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public DespatchWSClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        sendDespatchResponse DespatchWS.sendDespatch(sendDespatchRequest request) {
            return base.Channel.sendDespatch(request);
        }
        
        public EntResponse[] sendDespatch(InputDocument[] inputDocumentList) {
            sendDespatchRequest inValue = new sendDespatchRequest();
            inValue.inputDocumentList = inputDocumentList;
            sendDespatchResponse retVal = ((DespatchWS)(this)).sendDespatch(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<sendDespatchResponse> DespatchWS.sendDespatchAsync(sendDespatchRequest request) {
            return base.Channel.sendDespatchAsync(request);
        }
        
        public System.Threading.Tasks.Task<sendDespatchResponse> sendDespatchAsync(InputDocument[] inputDocumentList) {
            sendDespatchRequest inValue = new sendDespatchRequest();
            inValue.inputDocumentList = inputDocumentList;
            return ((DespatchWS)(this)).sendDespatchAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getCustomerGBListResponse DespatchWS.getCustomerGBList(getCustomerGBListRequest request) {
            return base.Channel.getCustomerGBList(request);
        }
        
        public UserQueryResponse getCustomerGBList() {
            getCustomerGBListRequest inValue = new getCustomerGBListRequest();
            getCustomerGBListResponse retVal = ((DespatchWS)(this)).getCustomerGBList(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getCustomerGBListResponse> DespatchWS.getCustomerGBListAsync(getCustomerGBListRequest request) {
            return base.Channel.getCustomerGBListAsync(request);
        }
        
        public System.Threading.Tasks.Task<getCustomerGBListResponse> getCustomerGBListAsync() {
            getCustomerGBListRequest inValue = new getCustomerGBListRequest();
            return ((DespatchWS)(this)).getCustomerGBListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getCustomerPKListResponse DespatchWS.getCustomerPKList(getCustomerPKListRequest request) {
            return base.Channel.getCustomerPKList(request);
        }
        
        public UserQueryResponse getCustomerPKList() {
            getCustomerPKListRequest inValue = new getCustomerPKListRequest();
            getCustomerPKListResponse retVal = ((DespatchWS)(this)).getCustomerPKList(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getCustomerPKListResponse> DespatchWS.getCustomerPKListAsync(getCustomerPKListRequest request) {
            return base.Channel.getCustomerPKListAsync(request);
        }
        
        public System.Threading.Tasks.Task<getCustomerPKListResponse> getCustomerPKListAsync() {
            getCustomerPKListRequest inValue = new getCustomerPKListRequest();
            return ((DespatchWS)(this)).getCustomerPKListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetXsltListResponse DespatchWS.GetXsltList(GetXsltListRequest request) {
            return base.Channel.GetXsltList(request);
        }
        
        public XsltListResponse GetXsltList(string documentType) {
            GetXsltListRequest inValue = new GetXsltListRequest();
            inValue.documentType = documentType;
            GetXsltListResponse retVal = ((DespatchWS)(this)).GetXsltList(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetXsltListResponse> DespatchWS.GetXsltListAsync(GetXsltListRequest request) {
            return base.Channel.GetXsltListAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetXsltListResponse> GetXsltListAsync(string documentType) {
            GetXsltListRequest inValue = new GetXsltListRequest();
            inValue.documentType = documentType;
            return ((DespatchWS)(this)).GetXsltListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UploadXsltResponse DespatchWS.UploadXslt(UploadXsltRequest request) {
            return base.Channel.UploadXslt(request);
        }
        
        public EntResponse UploadXslt(UploadXsltPayload uploadXsltPayload) {
            UploadXsltRequest inValue = new UploadXsltRequest();
            inValue.uploadXsltPayload = uploadXsltPayload;
            UploadXsltResponse retVal = ((DespatchWS)(this)).UploadXslt(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<UploadXsltResponse> DespatchWS.UploadXsltAsync(UploadXsltRequest request) {
            return base.Channel.UploadXsltAsync(request);
        }
        
        public System.Threading.Tasks.Task<UploadXsltResponse> UploadXsltAsync(UploadXsltPayload uploadXsltPayload) {
            UploadXsltRequest inValue = new UploadXsltRequest();
            inValue.uploadXsltPayload = uploadXsltPayload;
            return ((DespatchWS)(this)).UploadXsltAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteXsltResponse DespatchWS.DeleteXslt(DeleteXsltRequest request) {
            return base.Channel.DeleteXslt(request);
        }
        
        public EntResponse DeleteXslt(string xsltName) {
            DeleteXsltRequest inValue = new DeleteXsltRequest();
            inValue.xsltName = xsltName;
            DeleteXsltResponse retVal = ((DespatchWS)(this)).DeleteXslt(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<DeleteXsltResponse> DespatchWS.DeleteXsltAsync(DeleteXsltRequest request) {
            return base.Channel.DeleteXsltAsync(request);
        }
        
        public System.Threading.Tasks.Task<DeleteXsltResponse> DeleteXsltAsync(string xsltName) {
            DeleteXsltRequest inValue = new DeleteXsltRequest();
            inValue.xsltName = xsltName;
            return ((DespatchWS)(this)).DeleteXsltAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        addPrefixListResponse DespatchWS.addPrefixList(addPrefixListRequest request) {
            return base.Channel.addPrefixList(request);
        }
        
        public PrefixCodeResponse[] addPrefixList(PrefixCode[] prefixList) {
            addPrefixListRequest inValue = new addPrefixListRequest();
            inValue.prefixList = prefixList;
            addPrefixListResponse retVal = ((DespatchWS)(this)).addPrefixList(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<addPrefixListResponse> DespatchWS.addPrefixListAsync(addPrefixListRequest request) {
            return base.Channel.addPrefixListAsync(request);
        }
        
        public System.Threading.Tasks.Task<addPrefixListResponse> addPrefixListAsync(PrefixCode[] prefixList) {
            addPrefixListRequest inValue = new addPrefixListRequest();
            inValue.prefixList = prefixList;
            return ((DespatchWS)(this)).addPrefixListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setPrefixStatusListResponse DespatchWS.setPrefixStatusList(setPrefixStatusListRequest request) {
            return base.Channel.setPrefixStatusList(request);
        }
        
        public PrefixCodeResponse[] setPrefixStatusList(PrefixCodeStatus[] prefixCodeStatusList) {
            setPrefixStatusListRequest inValue = new setPrefixStatusListRequest();
            inValue.prefixCodeStatusList = prefixCodeStatusList;
            setPrefixStatusListResponse retVal = ((DespatchWS)(this)).setPrefixStatusList(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<setPrefixStatusListResponse> DespatchWS.setPrefixStatusListAsync(setPrefixStatusListRequest request) {
            return base.Channel.setPrefixStatusListAsync(request);
        }
        
        public System.Threading.Tasks.Task<setPrefixStatusListResponse> setPrefixStatusListAsync(PrefixCodeStatus[] prefixCodeStatusList) {
            setPrefixStatusListRequest inValue = new setPrefixStatusListRequest();
            inValue.prefixCodeStatusList = prefixCodeStatusList;
            return ((DespatchWS)(this)).setPrefixStatusListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SetDefaultXsltResponse DespatchWS.SetDefaultXslt(SetDefaultXsltRequest request) {
            return base.Channel.SetDefaultXslt(request);
        }
        
        public EntResponse SetDefaultXslt(string xsltName) {
            SetDefaultXsltRequest inValue = new SetDefaultXsltRequest();
            inValue.xsltName = xsltName;
            SetDefaultXsltResponse retVal = ((DespatchWS)(this)).SetDefaultXslt(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SetDefaultXsltResponse> DespatchWS.SetDefaultXsltAsync(SetDefaultXsltRequest request) {
            return base.Channel.SetDefaultXsltAsync(request);
        }
        
        public System.Threading.Tasks.Task<SetDefaultXsltResponse> SetDefaultXsltAsync(string xsltName) {
            SetDefaultXsltRequest inValue = new SetDefaultXsltRequest();
            inValue.xsltName = xsltName;
            return ((DespatchWS)(this)).SetDefaultXsltAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        sendAppResponseResponse DespatchWS.sendAppResponse(sendAppResponseRequest request) {
            return base.Channel.sendAppResponse(request);
        }
        
        public EntResponse[] sendAppResponse(string despatchUUID, responseCode responseCode, string receiptAdviceNote, string selectedPrefix) {
            sendAppResponseRequest inValue = new sendAppResponseRequest();
            inValue.despatchUUID = despatchUUID;
            inValue.responseCode = responseCode;
            inValue.receiptAdviceNote = receiptAdviceNote;
            inValue.selectedPrefix = selectedPrefix;
            sendAppResponseResponse retVal = ((DespatchWS)(this)).sendAppResponse(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<sendAppResponseResponse> DespatchWS.sendAppResponseAsync(sendAppResponseRequest request) {
            return base.Channel.sendAppResponseAsync(request);
        }
        
        public System.Threading.Tasks.Task<sendAppResponseResponse> sendAppResponseAsync(string despatchUUID, responseCode responseCode, string receiptAdviceNote, string selectedPrefix) {
            sendAppResponseRequest inValue = new sendAppResponseRequest();
            inValue.despatchUUID = despatchUUID;
            inValue.responseCode = responseCode;
            inValue.receiptAdviceNote = receiptAdviceNote;
            inValue.selectedPrefix = selectedPrefix;
            return ((DespatchWS)(this)).sendAppResponseAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetDraftDocumentPreviewResponse DespatchWS.GetDraftDocumentPreview(GetDraftDocumentPreviewRequest request) {
            return base.Channel.GetDraftDocumentPreview(request);
        }
        
        public EntResponse GetDraftDocumentPreview(string xmlContent, string previewType, bool addDraftWatermark) {
            GetDraftDocumentPreviewRequest inValue = new GetDraftDocumentPreviewRequest();
            inValue.xmlContent = xmlContent;
            inValue.previewType = previewType;
            inValue.addDraftWatermark = addDraftWatermark;
            GetDraftDocumentPreviewResponse retVal = ((DespatchWS)(this)).GetDraftDocumentPreview(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetDraftDocumentPreviewResponse> DespatchWS.GetDraftDocumentPreviewAsync(GetDraftDocumentPreviewRequest request) {
            return base.Channel.GetDraftDocumentPreviewAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetDraftDocumentPreviewResponse> GetDraftDocumentPreviewAsync(string xmlContent, string previewType, bool addDraftWatermark) {
            GetDraftDocumentPreviewRequest inValue = new GetDraftDocumentPreviewRequest();
            inValue.xmlContent = xmlContent;
            inValue.previewType = previewType;
            inValue.addDraftWatermark = addDraftWatermark;
            return ((DespatchWS)(this)).GetDraftDocumentPreviewAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        sendSignedDespatchResponse DespatchWS.sendSignedDespatch(sendSignedDespatchRequest request) {
            return base.Channel.sendSignedDespatch(request);
        }
        
        public EntResponse[] sendSignedDespatch(InputDocument[] inputDocumentList) {
            sendSignedDespatchRequest inValue = new sendSignedDespatchRequest();
            inValue.inputDocumentList = inputDocumentList;
            sendSignedDespatchResponse retVal = ((DespatchWS)(this)).sendSignedDespatch(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<sendSignedDespatchResponse> DespatchWS.sendSignedDespatchAsync(sendSignedDespatchRequest request) {
            return base.Channel.sendSignedDespatchAsync(request);
        }
        
        public System.Threading.Tasks.Task<sendSignedDespatchResponse> sendSignedDespatchAsync(InputDocument[] inputDocumentList) {
            sendSignedDespatchRequest inValue = new sendSignedDespatchRequest();
            inValue.inputDocumentList = inputDocumentList;
            return ((DespatchWS)(this)).sendSignedDespatchAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        sendDespatchWithoutDocumentIdResponse DespatchWS.sendDespatchWithoutDocumentId(sendDespatchWithoutDocumentIdRequest request) {
            return base.Channel.sendDespatchWithoutDocumentId(request);
        }
        
        public EntResponse[] sendDespatchWithoutDocumentId(InputDocument[] inputDocumentList) {
            sendDespatchWithoutDocumentIdRequest inValue = new sendDespatchWithoutDocumentIdRequest();
            inValue.inputDocumentList = inputDocumentList;
            sendDespatchWithoutDocumentIdResponse retVal = ((DespatchWS)(this)).sendDespatchWithoutDocumentId(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<sendDespatchWithoutDocumentIdResponse> DespatchWS.sendDespatchWithoutDocumentIdAsync(sendDespatchWithoutDocumentIdRequest request) {
            return base.Channel.sendDespatchWithoutDocumentIdAsync(request);
        }
        
        public System.Threading.Tasks.Task<sendDespatchWithoutDocumentIdResponse> sendDespatchWithoutDocumentIdAsync(InputDocument[] inputDocumentList) {
            sendDespatchWithoutDocumentIdRequest inValue = new sendDespatchWithoutDocumentIdRequest();
            inValue.inputDocumentList = inputDocumentList;
            return ((DespatchWS)(this)).sendDespatchWithoutDocumentIdAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        updateDespatchResponse DespatchWS.updateDespatch(updateDespatchRequest request) {
            return base.Channel.updateDespatch(request);
        }
        
        public EntResponse[] updateDespatch(InputDocument[] inputDocumentList) {
            updateDespatchRequest inValue = new updateDespatchRequest();
            inValue.inputDocumentList = inputDocumentList;
            updateDespatchResponse retVal = ((DespatchWS)(this)).updateDespatch(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<updateDespatchResponse> DespatchWS.updateDespatchAsync(updateDespatchRequest request) {
            return base.Channel.updateDespatchAsync(request);
        }
        
        public System.Threading.Tasks.Task<updateDespatchResponse> updateDespatchAsync(InputDocument[] inputDocumentList) {
            updateDespatchRequest inValue = new updateDespatchRequest();
            inValue.inputDocumentList = inputDocumentList;
            return ((DespatchWS)(this)).updateDespatchAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        sendReceiptAdviceResponse DespatchWS.sendReceiptAdvice(sendReceiptAdviceRequest request) {
            return base.Channel.sendReceiptAdvice(request);
        }
        
        public EntResponse[] sendReceiptAdvice(InputDocument[] inputDocumentList) {
            sendReceiptAdviceRequest inValue = new sendReceiptAdviceRequest();
            inValue.inputDocumentList = inputDocumentList;
            sendReceiptAdviceResponse retVal = ((DespatchWS)(this)).sendReceiptAdvice(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<sendReceiptAdviceResponse> DespatchWS.sendReceiptAdviceAsync(sendReceiptAdviceRequest request) {
            return base.Channel.sendReceiptAdviceAsync(request);
        }
        
        public System.Threading.Tasks.Task<sendReceiptAdviceResponse> sendReceiptAdviceAsync(InputDocument[] inputDocumentList) {
            sendReceiptAdviceRequest inValue = new sendReceiptAdviceRequest();
            inValue.inputDocumentList = inputDocumentList;
            return ((DespatchWS)(this)).sendReceiptAdviceAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        updateReceiptAdviceResponse DespatchWS.updateReceiptAdvice(updateReceiptAdviceRequest request) {
            return base.Channel.updateReceiptAdvice(request);
        }
        
        public EntResponse[] updateReceiptAdvice(InputDocument[] inputDocumentList) {
            updateReceiptAdviceRequest inValue = new updateReceiptAdviceRequest();
            inValue.inputDocumentList = inputDocumentList;
            updateReceiptAdviceResponse retVal = ((DespatchWS)(this)).updateReceiptAdvice(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<updateReceiptAdviceResponse> DespatchWS.updateReceiptAdviceAsync(updateReceiptAdviceRequest request) {
            return base.Channel.updateReceiptAdviceAsync(request);
        }
        
        public System.Threading.Tasks.Task<updateReceiptAdviceResponse> updateReceiptAdviceAsync(InputDocument[] inputDocumentList) {
            updateReceiptAdviceRequest inValue = new updateReceiptAdviceRequest();
            inValue.inputDocumentList = inputDocumentList;
            return ((DespatchWS)(this)).updateReceiptAdviceAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        controlDespatchXMLResponse DespatchWS.controlDespatchXML(controlDespatchXMLRequest request) {
            return base.Channel.controlDespatchXML(request);
        }
        
        public EntResponse controlDespatchXML(string despatchXML) {
            controlDespatchXMLRequest inValue = new controlDespatchXMLRequest();
            inValue.despatchXML = despatchXML;
            controlDespatchXMLResponse retVal = ((DespatchWS)(this)).controlDespatchXML(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<controlDespatchXMLResponse> DespatchWS.controlDespatchXMLAsync(controlDespatchXMLRequest request) {
            return base.Channel.controlDespatchXMLAsync(request);
        }
        
        public System.Threading.Tasks.Task<controlDespatchXMLResponse> controlDespatchXMLAsync(string despatchXML) {
            controlDespatchXMLRequest inValue = new controlDespatchXMLRequest();
            inValue.despatchXML = despatchXML;
            return ((DespatchWS)(this)).controlDespatchXMLAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        controlReceiptAdviceXMLResponse DespatchWS.controlReceiptAdviceXML(controlReceiptAdviceXMLRequest request) {
            return base.Channel.controlReceiptAdviceXML(request);
        }
        
        public EntResponse controlReceiptAdviceXML(string receiptAdviceXML) {
            controlReceiptAdviceXMLRequest inValue = new controlReceiptAdviceXMLRequest();
            inValue.receiptAdviceXML = receiptAdviceXML;
            controlReceiptAdviceXMLResponse retVal = ((DespatchWS)(this)).controlReceiptAdviceXML(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<controlReceiptAdviceXMLResponse> DespatchWS.controlReceiptAdviceXMLAsync(controlReceiptAdviceXMLRequest request) {
            return base.Channel.controlReceiptAdviceXMLAsync(request);
        }
        
        public System.Threading.Tasks.Task<controlReceiptAdviceXMLResponse> controlReceiptAdviceXMLAsync(string receiptAdviceXML) {
            controlReceiptAdviceXMLRequest inValue = new controlReceiptAdviceXMLRequest();
            inValue.receiptAdviceXML = receiptAdviceXML;
            return ((DespatchWS)(this)).controlReceiptAdviceXMLAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getCustomerCreditCountResponse DespatchWS.getCustomerCreditCount(getCustomerCreditCountRequest request) {
            return base.Channel.getCustomerCreditCount(request);
        }
        
        public CreditInfo getCustomerCreditCount(string vkn_tckn) {
            getCustomerCreditCountRequest inValue = new getCustomerCreditCountRequest();
            inValue.vkn_tckn = vkn_tckn;
            getCustomerCreditCountResponse retVal = ((DespatchWS)(this)).getCustomerCreditCount(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getCustomerCreditCountResponse> DespatchWS.getCustomerCreditCountAsync(getCustomerCreditCountRequest request) {
            return base.Channel.getCustomerCreditCountAsync(request);
        }
        
        public System.Threading.Tasks.Task<getCustomerCreditCountResponse> getCustomerCreditCountAsync(string vkn_tckn) {
            getCustomerCreditCountRequest inValue = new getCustomerCreditCountRequest();
            inValue.vkn_tckn = vkn_tckn;
            return ((DespatchWS)(this)).getCustomerCreditCountAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getCustomerCreditSpaceResponse DespatchWS.getCustomerCreditSpace(getCustomerCreditSpaceRequest request) {
            return base.Channel.getCustomerCreditSpace(request);
        }
        
        public CreditInfo getCustomerCreditSpace(string vkn_tckn) {
            getCustomerCreditSpaceRequest inValue = new getCustomerCreditSpaceRequest();
            inValue.vkn_tckn = vkn_tckn;
            getCustomerCreditSpaceResponse retVal = ((DespatchWS)(this)).getCustomerCreditSpace(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getCustomerCreditSpaceResponse> DespatchWS.getCustomerCreditSpaceAsync(getCustomerCreditSpaceRequest request) {
            return base.Channel.getCustomerCreditSpaceAsync(request);
        }
        
        public System.Threading.Tasks.Task<getCustomerCreditSpaceResponse> getCustomerCreditSpaceAsync(string vkn_tckn) {
            getCustomerCreditSpaceRequest inValue = new getCustomerCreditSpaceRequest();
            inValue.vkn_tckn = vkn_tckn;
            return ((DespatchWS)(this)).getCustomerCreditSpaceAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setDocumentFlagResponse DespatchWS.setDocumentFlag(setDocumentFlagRequest request) {
            return base.Channel.setDocumentFlag(request);
        }
        
        public EntResponse setDocumentFlag(flagSetter flagSetter) {
            setDocumentFlagRequest inValue = new setDocumentFlagRequest();
            inValue.flagSetter = flagSetter;
            setDocumentFlagResponse retVal = ((DespatchWS)(this)).setDocumentFlag(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<setDocumentFlagResponse> DespatchWS.setDocumentFlagAsync(setDocumentFlagRequest request) {
            return base.Channel.setDocumentFlagAsync(request);
        }
        
        public System.Threading.Tasks.Task<setDocumentFlagResponse> setDocumentFlagAsync(flagSetter flagSetter) {
            setDocumentFlagRequest inValue = new setDocumentFlagRequest();
            inValue.flagSetter = flagSetter;
            return ((DespatchWS)(this)).setDocumentFlagAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getCreditActionsforCustomerResponse DespatchWS.getCreditActionsforCustomer(getCreditActionsforCustomerRequest request) {
            return base.Channel.getCreditActionsforCustomer(request);
        }
        
        public CreditAction[] getCreditActionsforCustomer(string vkn_tckn) {
            getCreditActionsforCustomerRequest inValue = new getCreditActionsforCustomerRequest();
            inValue.vkn_tckn = vkn_tckn;
            getCreditActionsforCustomerResponse retVal = ((DespatchWS)(this)).getCreditActionsforCustomer(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getCreditActionsforCustomerResponse> DespatchWS.getCreditActionsforCustomerAsync(getCreditActionsforCustomerRequest request) {
            return base.Channel.getCreditActionsforCustomerAsync(request);
        }
        
        public System.Threading.Tasks.Task<getCreditActionsforCustomerResponse> getCreditActionsforCustomerAsync(string vkn_tckn) {
            getCreditActionsforCustomerRequest inValue = new getCreditActionsforCustomerRequest();
            inValue.vkn_tckn = vkn_tckn;
            return ((DespatchWS)(this)).getCreditActionsforCustomerAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getPrefixListResponse DespatchWS.getPrefixList(getPrefixListRequest request) {
            return base.Channel.getPrefixList(request);
        }
        
        public DocumentQueryResponse getPrefixList(string documentType) {
            getPrefixListRequest inValue = new getPrefixListRequest();
            inValue.documentType = documentType;
            getPrefixListResponse retVal = ((DespatchWS)(this)).getPrefixList(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getPrefixListResponse> DespatchWS.getPrefixListAsync(getPrefixListRequest request) {
            return base.Channel.getPrefixListAsync(request);
        }
        
        public System.Threading.Tasks.Task<getPrefixListResponse> getPrefixListAsync(string documentType) {
            getPrefixListRequest inValue = new getPrefixListRequest();
            inValue.documentType = documentType;
            return ((DespatchWS)(this)).getPrefixListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        updateAppResponseResponse DespatchWS.updateAppResponse(updateAppResponseRequest request) {
            return base.Channel.updateAppResponse(request);
        }
        
        public EntResponse[] updateAppResponse(string despatchUUID, responseCode responseCode, string receiptAdviceNote, string selectedPrefix) {
            updateAppResponseRequest inValue = new updateAppResponseRequest();
            inValue.despatchUUID = despatchUUID;
            inValue.responseCode = responseCode;
            inValue.receiptAdviceNote = receiptAdviceNote;
            inValue.selectedPrefix = selectedPrefix;
            updateAppResponseResponse retVal = ((DespatchWS)(this)).updateAppResponse(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<updateAppResponseResponse> DespatchWS.updateAppResponseAsync(updateAppResponseRequest request) {
            return base.Channel.updateAppResponseAsync(request);
        }
        
        public System.Threading.Tasks.Task<updateAppResponseResponse> updateAppResponseAsync(string despatchUUID, responseCode responseCode, string receiptAdviceNote, string selectedPrefix) {
            updateAppResponseRequest inValue = new updateAppResponseRequest();
            inValue.despatchUUID = despatchUUID;
            inValue.responseCode = responseCode;
            inValue.receiptAdviceNote = receiptAdviceNote;
            inValue.selectedPrefix = selectedPrefix;
            return ((DespatchWS)(this)).updateAppResponseAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ResendDocumentResponse DespatchWS.ResendDocument(ResendDocumentRequest request) {
            return base.Channel.ResendDocument(request);
        }
        
        public EntResponse ResendDocument(string[] uuidList) {
            ResendDocumentRequest inValue = new ResendDocumentRequest();
            inValue.uuidList = uuidList;
            ResendDocumentResponse retVal = ((DespatchWS)(this)).ResendDocument(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ResendDocumentResponse> DespatchWS.ResendDocumentAsync(ResendDocumentRequest request) {
            return base.Channel.ResendDocumentAsync(request);
        }
        
        public System.Threading.Tasks.Task<ResendDocumentResponse> ResendDocumentAsync(string[] uuidList) {
            ResendDocumentRequest inValue = new ResendDocumentRequest();
            inValue.uuidList = uuidList;
            return ((DespatchWS)(this)).ResendDocumentAsync(inValue);
        }
    }
}
