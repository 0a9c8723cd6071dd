namespace DPDServiceReference {
    using System.Runtime.Serialization;
    using global::System;

    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Restriction", Namespace="http://schemas.datacontract.org/2004/07/product_api")]
    public class Restriction : object {
        
        private string error_codeField;
        
        private string product_nameField;
        
        private string service_codeField;
        
        private string zipcode_fromField;
        
        private string zipcode_toField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string error_code {
            get {
                return this.error_codeField;
            }
            set {
                this.error_codeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string product_name {
            get {
                return this.product_nameField;
            }
            set {
                this.product_nameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string service_code {
            get {
                return this.service_codeField;
            }
            set {
                this.service_codeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string zipcode_from {
            get {
                return this.zipcode_fromField;
            }
            set {
                this.zipcode_fromField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string zipcode_to {
            get {
                return this.zipcode_toField;
            }
            set {
                this.zipcode_toField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Status_response", Namespace="http://schemas.datacontract.org/2004/07/product_api")]
    public class Status_response : object {
        
        private string Response_codeField;
        
        private string Response_statusField;
        
        private DPDServiceReference.Parcel_Status[] parcel_statusField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Response_code {
            get {
                return this.Response_codeField;
            }
            set {
                this.Response_codeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Response_status {
            get {
                return this.Response_statusField;
            }
            set {
                this.Response_statusField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DPDServiceReference.Parcel_Status[] parcel_status {
            get {
                return this.parcel_statusField;
            }
            set {
                this.parcel_statusField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Parcel_Status", Namespace="http://schemas.datacontract.org/2004/07/product_api")]
    public class Parcel_Status : object {
        
        private string actual_recieverField;
        
        private string additional_scan_codeField;
        
        private string additional_scan_textField;
        
        private string additional_scan_text_ENField;
        
        private string address_dataField;
        
        private string codField;
        
        private string delivery_dateField;
        
        private string driverField;
        
        private string email_dataField;
        
        private string last_scan_codeField;
        
        private string last_scan_textField;
        
        private string last_scan_text_ENField;
        
        private int mpscountField;
        
        private string mpsidField;
        
        private int parcelWeightField;
        
        private string parcelnoField;
        
        private string phone_dataField;
        
        private string pickup_dateField;
        
        private string scan_dateField;
        
        private string senderField;
        
        private string service_codeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string actual_reciever {
            get {
                return this.actual_recieverField;
            }
            set {
                this.actual_recieverField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string additional_scan_code {
            get {
                return this.additional_scan_codeField;
            }
            set {
                this.additional_scan_codeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string additional_scan_text {
            get {
                return this.additional_scan_textField;
            }
            set {
                this.additional_scan_textField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string additional_scan_text_EN {
            get {
                return this.additional_scan_text_ENField;
            }
            set {
                this.additional_scan_text_ENField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string address_data {
            get {
                return this.address_dataField;
            }
            set {
                this.address_dataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string cod {
            get {
                return this.codField;
            }
            set {
                this.codField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string delivery_date {
            get {
                return this.delivery_dateField;
            }
            set {
                this.delivery_dateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string driver {
            get {
                return this.driverField;
            }
            set {
                this.driverField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string email_data {
            get {
                return this.email_dataField;
            }
            set {
                this.email_dataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string last_scan_code {
            get {
                return this.last_scan_codeField;
            }
            set {
                this.last_scan_codeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string last_scan_text {
            get {
                return this.last_scan_textField;
            }
            set {
                this.last_scan_textField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string last_scan_text_EN {
            get {
                return this.last_scan_text_ENField;
            }
            set {
                this.last_scan_text_ENField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int mpscount {
            get {
                return this.mpscountField;
            }
            set {
                this.mpscountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string mpsid {
            get {
                return this.mpsidField;
            }
            set {
                this.mpsidField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int parcelWeight {
            get {
                return this.parcelWeightField;
            }
            set {
                this.parcelWeightField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string parcelno {
            get {
                return this.parcelnoField;
            }
            set {
                this.parcelnoField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string phone_data {
            get {
                return this.phone_dataField;
            }
            set {
                this.phone_dataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string pickup_date {
            get {
                return this.pickup_dateField;
            }
            set {
                this.pickup_dateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string scan_date {
            get {
                return this.scan_dateField;
            }
            set {
                this.scan_dateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string sender {
            get {
                return this.senderField;
            }
            set {
                this.senderField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string service_code {
            get {
                return this.service_codeField;
            }
            set {
                this.service_codeField = value;
            }
        }
    }
}
