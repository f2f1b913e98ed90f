/*
 * Holds one XML response to a document query, mapped by XmlSerializer between elements of the
 * declared namespace and five properties. Each setter stores its value and then raises
 * PropertyChanged with the property's name, so listeners see every assignment, including those
 * made while deserializing. The Order values fix the element sequence that the serializer writes
 * and expects.
 */
namespace RenraLix.EArchiveInvoiceWSService {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9221.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://earchiveinvoiceservice.entegrator.com/")]
    public class DocumentQueryResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private int queryStateField;
        
        private string stateExplanationField;
        
        /// <summary>
        /// This count is read from its own element and is never computed from the documents array,
        /// so the two values can disagree.
        /// </summary>
        private int documentsCountField;
        
        private int maxRecordIdinListField;
        
        private ResponseDocument[] documentsField;
        
        /// <summary>
        /// Unqualified form means the child elements are written without the namespace that the
        /// type itself is declared in.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Form=global::System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public int queryState {
            get {
                return this.queryStateField;
            }
            set {
                this.queryStateField = value;
                // The event fires on every set, even when the new value equals the old one.
                this.RaisePropertyChanged("queryState");
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Form=global::System.Xml.Schema.XmlSchemaForm.Unqualified, Order=1)]
        public string stateExplanation {
            get {
                return this.stateExplanationField;
            }
            set {
                this.stateExplanationField = value;
                this.RaisePropertyChanged("stateExplanation");
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Form=global::System.Xml.Schema.XmlSchemaForm.Unqualified, Order=2)]
        public int documentsCount {
            get {
                return this.documentsCountField;
            }
            set {
                this.documentsCountField = value;
                this.RaisePropertyChanged("documentsCount");
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Form=global::System.Xml.Schema.XmlSchemaForm.Unqualified, Order=3)]
        public int maxRecordIdinList {
            get {
                return this.maxRecordIdinListField;
            }
            set {
                this.maxRecordIdinListField = value;
                this.RaisePropertyChanged("maxRecordIdinList");
            }
        }
        
        /// <summary>
        /// With no wrapping element, each array item is written as its own repeated documents
        /// element, and a null array writes none.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute("documents", Form=global::System.Xml.Schema.XmlSchemaForm.Unqualified, Order=4)]
        public ResponseDocument[] documents {
            get {
                return this.documentsField;
            }
            set {
                this.documentsField = value;
                this.RaisePropertyChanged("documents");
            }
        }

        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            // Copying the delegate to a local first stops a subscriber that leaves between the
            // null check and the call from causing a NullReferenceException.
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
