namespace Albeno.Fiscal.Common.FiscalServiceCG {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System;
    using System.ComponentModel;
    using System.Xml;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://efi.tax.gov.me/fs/schema")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RegisterInvoiceRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private RegisterInvoiceRequestHeaderType headerField;
        
        private InvoiceType invoiceField;
        
        private SignatureType signatureField;
        
        private string idField;
        
        private int versionField;
        
        public RegisterInvoiceRequest() {
            this.idField = "Request";
            this.versionField = 1;
        }
        
        /// <remarks/>
        public RegisterInvoiceRequestHeaderType Header {
            get {
                return this.headerField;
            }
            set {
                this.headerField = value;
                this.RaisePropertyChanged("Header");
            }
        }
        
        /// <remarks/>
        public InvoiceType Invoice {
            get {
                return this.invoiceField;
            }
            set {
                this.invoiceField = value;
                this.RaisePropertyChanged("Invoice");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature {
            get {
                return this.signatureField;
            }
            set {
                this.signatureField = value;
                this.RaisePropertyChanged("Signature");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("Id");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
                this.RaisePropertyChanged("Version");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://efi.tax.gov.me/fs/schema")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RegisterInvoiceRequestHeaderType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string uUIDField;
        
        private System.DateTime sendDateTimeField;
        
        private SubseqDelivTypeSType subseqDelivTypeField;
        
        private bool subseqDelivTypeFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string UUID {
            get {
                return this.uUIDField;
            }
            set {
                this.uUIDField = value;
                this.RaisePropertyChanged("UUID");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime SendDateTime {
            get {
                return this.sendDateTimeField;
            }
            set {
                this.sendDateTimeField = value;
                this.RaisePropertyChanged("SendDateTime");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public SubseqDelivTypeSType SubseqDelivType {
            get {
                return this.subseqDelivTypeField;
            }
            set {
                this.subseqDelivTypeField = value;
                this.RaisePropertyChanged("SubseqDelivType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SubseqDelivTypeSpecified {
            get {
                return this.subseqDelivTypeFieldSpecified;
            }
            set {
                this.subseqDelivTypeFieldSpecified = value;
                this.RaisePropertyChanged("SubseqDelivTypeSpecified");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://efi.tax.gov.me/fs/schema")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RegisterCashDepositResponseHeaderType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string uUIDField;
        
        private string requestUUIDField;
        
        private System.DateTime sendDateTimeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string UUID {
            get {
                return this.uUIDField;
            }
            set {
                this.uUIDField = value;
                this.RaisePropertyChanged("UUID");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string RequestUUID {
            get {
                return this.requestUUIDField;
            }
            set {
                this.requestUUIDField = value;
                this.RaisePropertyChanged("RequestUUID");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime SendDateTime {
            get {
                return this.sendDateTimeField;
            }
            set {
                this.sendDateTimeField = value;
                this.RaisePropertyChanged("SendDateTime");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://efi.tax.gov.me/fs/schema")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class CashDepositType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private System.DateTime changeDateTimeField;
        
        private CashDepositOperationSType operationField;
        
        private decimal cashAmtField;
        
        private string tCRCodeField;
        
        private string issuerTINField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime ChangeDateTime {
            get {
                return this.changeDateTimeField;
            }
            set {
                this.changeDateTimeField = value;
                this.RaisePropertyChanged("ChangeDateTime");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public CashDepositOperationSType Operation {
            get {
                return this.operationField;
            }
            set {
                this.operationField = value;
                this.RaisePropertyChanged("Operation");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal CashAmt {
            get {
                return this.cashAmtField;
            }
            set {
                this.cashAmtField = value;
                this.RaisePropertyChanged("CashAmt");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TCRCode {
            get {
                return this.tCRCodeField;
            }
            set {
                this.tCRCodeField = value;
                this.RaisePropertyChanged("TCRCode");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IssuerTIN {
            get {
                return this.issuerTINField;
            }
            set {
                this.issuerTINField = value;
                this.RaisePropertyChanged("IssuerTIN");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://efi.tax.gov.me/fs/schema")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RegisterCashDepositRequestHeaderType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string uUIDField;
        
        private System.DateTime sendDateTimeField;
        
        private SubseqDelivTypeSType subseqDelivTypeField;
        
        private bool subseqDelivTypeFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string UUID {
            get {
                return this.uUIDField;
            }
            set {
                this.uUIDField = value;
                this.RaisePropertyChanged("UUID");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime SendDateTime {
            get {
                return this.sendDateTimeField;
            }
            set {
                this.sendDateTimeField = value;
                this.RaisePropertyChanged("SendDateTime");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public SubseqDelivTypeSType SubseqDelivType {
            get {
                return this.subseqDelivTypeField;
            }
            set {
                this.subseqDelivTypeField = value;
                this.RaisePropertyChanged("SubseqDelivType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SubseqDelivTypeSpecified {
            get {
                return this.subseqDelivTypeFieldSpecified;
            }
            set {
                this.subseqDelivTypeFieldSpecified = value;
                this.RaisePropertyChanged("SubseqDelivTypeSpecified");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://efi.tax.gov.me/fs/schema")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RegisterTCRResponseHeaderType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string uUIDField;
        
        private string requestUUIDField;
        
        private System.DateTime sendDateTimeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string UUID {
            get {
                return this.uUIDField;
            }
            set {
                this.uUIDField = value;
                this.RaisePropertyChanged("UUID");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string RequestUUID {
            get {
                return this.requestUUIDField;
            }
            set {
                this.requestUUIDField = value;
                this.RaisePropertyChanged("RequestUUID");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime SendDateTime {
            get {
                return this.sendDateTimeField;
            }
            set {
                this.sendDateTimeField = value;
                this.RaisePropertyChanged("SendDateTime");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
