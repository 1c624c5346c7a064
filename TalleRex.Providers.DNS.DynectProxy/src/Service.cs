namespace TalleRex.Providers.DNS.DynectProxy {
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://api2.dynect.net/wsdl/3.7.11/Dynect/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ANYRData : object, System.ComponentModel.INotifyPropertyChanged {
        
        private RDataA[] a_rdataField;
        
        private RDataAAAA[] aaaa_rdataField;
        
        private RDataALIAS[] alias_rdataField;
        
        private RDataCAA[] caa_rdataField;
        
        private RDataCDNSKEY[] cdnskey_rdataField;
        
        private RDataCDS[] cds_rdataField;
        
        private RDataCERT[] cert_rdataField;
        
        private RDataCNAME[] cname_rdataField;
        
        private RDataCSYNC[] csync_rdataField;
        
        private RDataDHCID[] dhcid_rdataField;
        
        private RDataDNAME[] dname_rdataField;
        
        private RDataDNSKEY[] dnskey_rdataField;
        
        private RDataDS[] ds_rdataField;
        
        private RDataIPSECKEY[] ipseckey_rdataField;
        
        private RDataKEY[] key_rdataField;
        
        private RDataKX[] kx_rdataField;
        
        private RDataLOC[] loc_rdataField;
        
        private RDataMX[] mx_rdataField;
        
        private RDataNAPTR[] naptr_rdataField;
        
        private RDataNSAP[] nsap_rdataField;
        
        private RDataPOLICY[] policy_rdataField;
        
        private RDataPTR[] ptr_rdataField;
        
        private RDataPX[] px_rdataField;
        
        private RDataRP[] rp_rdataField;
        
        private RDataSPF[] spf_rdataField;
        
        private RDataSRV[] srv_rdataField;
        
        private RDataSSHFP[] sshfp_rdataField;
        
        private RDataTLSA[] tlsa_rdataField;
        
        private RDataTXT[] txt_rdataField;
        
        private RDataSOA[] soa_rdataField;
        
        private RDataNS[] ns_rdataField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("a_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public RDataA[] a_rdata {
            get {
                return this.a_rdataField;
            }
            set {
                this.a_rdataField = value;
                this.RaisePropertyChanged("a_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("aaaa_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=1)]
        public RDataAAAA[] aaaa_rdata {
            get {
                return this.aaaa_rdataField;
            }
            set {
                this.aaaa_rdataField = value;
                this.RaisePropertyChanged("aaaa_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("alias_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=2)]
        public RDataALIAS[] alias_rdata {
            get {
                return this.alias_rdataField;
            }
            set {
                this.alias_rdataField = value;
                this.RaisePropertyChanged("alias_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("caa_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=3)]
        public RDataCAA[] caa_rdata {
            get {
                return this.caa_rdataField;
            }
            set {
                this.caa_rdataField = value;
                this.RaisePropertyChanged("caa_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("cdnskey_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=4)]
        public RDataCDNSKEY[] cdnskey_rdata {
            get {
                return this.cdnskey_rdataField;
            }
            set {
                this.cdnskey_rdataField = value;
                this.RaisePropertyChanged("cdnskey_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("cds_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=5)]
        public RDataCDS[] cds_rdata {
            get {
                return this.cds_rdataField;
            }
            set {
                this.cds_rdataField = value;
                this.RaisePropertyChanged("cds_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("cert_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=6)]
        public RDataCERT[] cert_rdata {
            get {
                return this.cert_rdataField;
            }
            set {
                this.cert_rdataField = value;
                this.RaisePropertyChanged("cert_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("cname_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=7)]
        public RDataCNAME[] cname_rdata {
            get {
                return this.cname_rdataField;
            }
            set {
                this.cname_rdataField = value;
                this.RaisePropertyChanged("cname_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("csync_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=8)]
        public RDataCSYNC[] csync_rdata {
            get {
                return this.csync_rdataField;
            }
            set {
                this.csync_rdataField = value;
                this.RaisePropertyChanged("csync_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("dhcid_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=9)]
        public RDataDHCID[] dhcid_rdata {
            get {
                return this.dhcid_rdataField;
            }
            set {
                this.dhcid_rdataField = value;
                this.RaisePropertyChanged("dhcid_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("dname_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=10)]
        public RDataDNAME[] dname_rdata {
            get {
                return this.dname_rdataField;
            }
            set {
                this.dname_rdataField = value;
                this.RaisePropertyChanged("dname_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("dnskey_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=11)]
        public RDataDNSKEY[] dnskey_rdata {
            get {
                return this.dnskey_rdataField;
            }
            set {
                this.dnskey_rdataField = value;
                this.RaisePropertyChanged("dnskey_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ds_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=12)]
        public RDataDS[] ds_rdata {
            get {
                return this.ds_rdataField;
            }
            set {
                this.ds_rdataField = value;
                this.RaisePropertyChanged("ds_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ipseckey_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=13)]
        public RDataIPSECKEY[] ipseckey_rdata {
            get {
                return this.ipseckey_rdataField;
            }
            set {
                this.ipseckey_rdataField = value;
                this.RaisePropertyChanged("ipseckey_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("key_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=14)]
        public RDataKEY[] key_rdata {
            get {
                return this.key_rdataField;
            }
            set {
                this.key_rdataField = value;
                this.RaisePropertyChanged("key_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("kx_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=15)]
        public RDataKX[] kx_rdata {
            get {
                return this.kx_rdataField;
            }
            set {
                this.kx_rdataField = value;
                this.RaisePropertyChanged("kx_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("loc_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=16)]
        public RDataLOC[] loc_rdata {
            get {
                return this.loc_rdataField;
            }
            set {
                this.loc_rdataField = value;
                this.RaisePropertyChanged("loc_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("mx_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=17)]
        public RDataMX[] mx_rdata {
            get {
                return this.mx_rdataField;
            }
            set {
                this.mx_rdataField = value;
                this.RaisePropertyChanged("mx_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("naptr_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=18)]
        public RDataNAPTR[] naptr_rdata {
            get {
                return this.naptr_rdataField;
            }
            set {
                this.naptr_rdataField = value;
                this.RaisePropertyChanged("naptr_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("nsap_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=19)]
        public RDataNSAP[] nsap_rdata {
            get {
                return this.nsap_rdataField;
            }
            set {
                this.nsap_rdataField = value;
                this.RaisePropertyChanged("nsap_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("policy_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=20)]
        public RDataPOLICY[] policy_rdata {
            get {
                return this.policy_rdataField;
            }
            set {
                this.policy_rdataField = value;
                this.RaisePropertyChanged("policy_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ptr_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=21)]
        public RDataPTR[] ptr_rdata {
            get {
                return this.ptr_rdataField;
            }
            set {
                this.ptr_rdataField = value;
                this.RaisePropertyChanged("ptr_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("px_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=22)]
        public RDataPX[] px_rdata {
            get {
                return this.px_rdataField;
            }
            set {
                this.px_rdataField = value;
                this.RaisePropertyChanged("px_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("rp_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=23)]
        public RDataRP[] rp_rdata {
            get {
                return this.rp_rdataField;
            }
            set {
                this.rp_rdataField = value;
                this.RaisePropertyChanged("rp_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("spf_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=24)]
        public RDataSPF[] spf_rdata {
            get {
                return this.spf_rdataField;
            }
            set {
                this.spf_rdataField = value;
                this.RaisePropertyChanged("spf_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("srv_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=25)]
        public RDataSRV[] srv_rdata {
            get {
                return this.srv_rdataField;
            }
            set {
                this.srv_rdataField = value;
                this.RaisePropertyChanged("srv_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("sshfp_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=26)]
        public RDataSSHFP[] sshfp_rdata {
            get {
                return this.sshfp_rdataField;
            }
            set {
                this.sshfp_rdataField = value;
                this.RaisePropertyChanged("sshfp_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("tlsa_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=27)]
        public RDataTLSA[] tlsa_rdata {
            get {
                return this.tlsa_rdataField;
            }
            set {
                this.tlsa_rdataField = value;
                this.RaisePropertyChanged("tlsa_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("txt_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=28)]
        public RDataTXT[] txt_rdata {
            get {
                return this.txt_rdataField;
            }
            set {
                this.txt_rdataField = value;
                this.RaisePropertyChanged("txt_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("soa_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=29)]
        public RDataSOA[] soa_rdata {
            get {
                return this.soa_rdataField;
            }
            set {
                this.soa_rdataField = value;
                this.RaisePropertyChanged("soa_rdata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ns_rdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=30)]
        public RDataNS[] ns_rdata {
            get {
                return this.ns_rdataField;
            }
            set {
                this.ns_rdataField = value;
                this.RaisePropertyChanged("ns_rdata");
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
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://api2.dynect.net/wsdl/3.7.11/Dynect/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ServeCountData : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string a_serve_countField;
        
        private string aaaa_serve_countField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public string a_serve_count {
            get {
                return this.a_serve_countField;
            }
            set {
                this.a_serve_countField = value;
                this.RaisePropertyChanged("a_serve_count");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=1)]
        public string aaaa_serve_count {
            get {
                return this.aaaa_serve_countField;
            }
            set {
                this.aaaa_serve_countField = value;
                this.RaisePropertyChanged("aaaa_serve_count");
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
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://api2.dynect.net/wsdl/3.7.11/Dynect/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class WeightData : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string[] a_weightField;
        
        private string[] aaaa_weightField;
        
        private string[] cname_weightField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("a_weight", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public string[] a_weight {
            get {
                return this.a_weightField;
            }
            set {
                this.a_weightField = value;
                this.RaisePropertyChanged("a_weight");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("aaaa_weight", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=1)]
        public string[] aaaa_weight {
            get {
                return this.aaaa_weightField;
            }
            set {
                this.aaaa_weightField = value;
                this.RaisePropertyChanged("aaaa_weight");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("cname_weight", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=2)]
        public string[] cname_weight {
            get {
                return this.cname_weightField;
            }
            set {
                this.cname_weightField = value;
                this.RaisePropertyChanged("cname_weight");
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
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://api2.dynect.net/wsdl/3.7.11/Dynect/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TTLData : object, System.ComponentModel.INotifyPropertyChanged {
        
        private int a_ttlField;
        
        private bool a_ttlFieldSpecified;
        
        private int aaaa_ttlField;
        
        private bool aaaa_ttlFieldSpecified;
        
        private int cert_ttlField;
        
        private bool cert_ttlFieldSpecified;
        
        private int cname_ttlField;
        
        private bool cname_ttlFieldSpecified;
        
        private int mx_ttlField;
        
        private bool mx_ttlFieldSpecified;
        
        private int txt_ttlField;
        
        private bool txt_ttlFieldSpecified;
        
        private int spf_ttlField;
        
        private bool spf_ttlFieldSpecified;
        
        private int ptr_ttlField;
        
        private bool ptr_ttlFieldSpecified;
        
        private int loc_ttlField;
        
        private bool loc_ttlFieldSpecified;
        
        private int srv_ttlField;
        
        private bool srv_ttlFieldSpecified;
        
        private int rp_ttlField;
        
        private bool rp_ttlFieldSpecified;
        
        private int key_ttlField;
        
        private bool key_ttlFieldSpecified;
        
        private int dnskey_ttlField;
        
        private bool dnskey_ttlFieldSpecified;
        
        private int sshfp_ttlField;
        
        private bool sshfp_ttlFieldSpecified;
        
        private int dhcid_ttlField;
        
        private bool dhcid_ttlFieldSpecified;
        
        private int nsap_ttlField;
        
        private bool nsap_ttlFieldSpecified;
        
        private int px_ttlField;
        
        private bool px_ttlFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public int a_ttl {
            get {
                return this.a_ttlField;
            }
            set {
                this.a_ttlField = value;
                this.RaisePropertyChanged("a_ttl");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool a_ttlSpecified {
            get {
                return this.a_ttlFieldSpecified;
            }
            set {
                this.a_ttlFieldSpecified = value;
                this.RaisePropertyChanged("a_ttlSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=1)]
        public int aaaa_ttl {
            get {
                return this.aaaa_ttlField;
            }
            set {
                this.aaaa_ttlField = value;
                this.RaisePropertyChanged("aaaa_ttl");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool aaaa_ttlSpecified {
            get {
                return this.aaaa_ttlFieldSpecified;
            }
            set {
                this.aaaa_ttlFieldSpecified = value;
                this.RaisePropertyChanged("aaaa_ttlSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=2)]
        public int cert_ttl {
            get {
                return this.cert_ttlField;
            }
            set {
                this.cert_ttlField = value;
                this.RaisePropertyChanged("cert_ttl");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool cert_ttlSpecified {
            get {
                return this.cert_ttlFieldSpecified;
            }
            set {
                this.cert_ttlFieldSpecified = value;
                this.RaisePropertyChanged("cert_ttlSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=3)]
        public int cname_ttl {
            get {
                return this.cname_ttlField;
            }
            set {
                this.cname_ttlField = value;
                this.RaisePropertyChanged("cname_ttl");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool cname_ttlSpecified {
            get {
                return this.cname_ttlFieldSpecified;
            }
            set {
                this.cname_ttlFieldSpecified = value;
                this.RaisePropertyChanged("cname_ttlSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=4)]
        public int mx_ttl {
            get {
                return this.mx_ttlField;
            }
            set {
                this.mx_ttlField = value;
                this.RaisePropertyChanged("mx_ttl");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool mx_ttlSpecified {
            get {
                return this.mx_ttlFieldSpecified;
            }
            set {
                this.mx_ttlFieldSpecified = value;
                this.RaisePropertyChanged("mx_ttlSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=5)]
        public int txt_ttl {
            get {
                return this.txt_ttlField;
            }
            set {
                this.txt_ttlField = value;
                this.RaisePropertyChanged("txt_ttl");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool txt_ttlSpecified {
            get {
                return this.txt_ttlFieldSpecified;
            }
            set {
                this.txt_ttlFieldSpecified = value;
                this.RaisePropertyChanged("txt_ttlSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=6)]
        public int spf_ttl {
            get {
                return this.spf_ttlField;
            }
            set {
                this.spf_ttlField = value;
                this.RaisePropertyChanged("spf_ttl");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool spf_ttlSpecified {
            get {
                return this.spf_ttlFieldSpecified;
            }
            set {
                this.spf_ttlFieldSpecified = value;
                this.RaisePropertyChanged("spf_ttlSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=7)]
        public int ptr_ttl {
            get {
                return this.ptr_ttlField;
            }
            set {
                this.ptr_ttlField = value;
                this.RaisePropertyChanged("ptr_ttl");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ptr_ttlSpecified {
            get {
                return this.ptr_ttlFieldSpecified;
            }
            set {
                this.ptr_ttlFieldSpecified = value;
                this.RaisePropertyChanged("ptr_ttlSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=8)]
        public int loc_ttl {
            get {
                return this.loc_ttlField;
            }
            set {
                this.loc_ttlField = value;
                this.RaisePropertyChanged("loc_ttl");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool loc_ttlSpecified {
            get {
                return this.loc_ttlFieldSpecified;
            }
            set {
                this.loc_ttlFieldSpecified = value;
                this.RaisePropertyChanged("loc_ttlSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=9)]
        public int srv_ttl {
            get {
                return this.srv_ttlField;
            }
            set {
                this.srv_ttlField = value;
                this.RaisePropertyChanged("srv_ttl");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool srv_ttlSpecified {
            get {
                return this.srv_ttlFieldSpecified;
            }
            set {
                this.srv_ttlFieldSpecified = value;
                this.RaisePropertyChanged("srv_ttlSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=10)]
        public int rp_ttl {
            get {
                return this.rp_ttlField;
            }
            set {
                this.rp_ttlField = value;
                this.RaisePropertyChanged("rp_ttl");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool rp_ttlSpecified {
            get {
                return this.rp_ttlFieldSpecified;
            }
            set {
                this.rp_ttlFieldSpecified = value;
                this.RaisePropertyChanged("rp_ttlSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=11)]
        public int key_ttl {
            get {
                return this.key_ttlField;
            }
            set {
                this.key_ttlField = value;
                this.RaisePropertyChanged("key_ttl");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool key_ttlSpecified {
            get {
                return this.key_ttlFieldSpecified;
            }
            set {
                this.key_ttlFieldSpecified = value;
                this.RaisePropertyChanged("key_ttlSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=12)]
        public int dnskey_ttl {
            get {
                return this.dnskey_ttlField;
            }
            set {
                this.dnskey_ttlField = value;
                this.RaisePropertyChanged("dnskey_ttl");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dnskey_ttlSpecified {
            get {
                return this.dnskey_ttlFieldSpecified;
            }
            set {
                this.dnskey_ttlFieldSpecified = value;
                this.RaisePropertyChanged("dnskey_ttlSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=13)]
        public int sshfp_ttl {
            get {
                return this.sshfp_ttlField;
            }
            set {
                this.sshfp_ttlField = value;
                this.RaisePropertyChanged("sshfp_ttl");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool sshfp_ttlSpecified {
            get {
                return this.sshfp_ttlFieldSpecified;
            }
            set {
                this.sshfp_ttlFieldSpecified = value;
                this.RaisePropertyChanged("sshfp_ttlSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=14)]
        public int dhcid_ttl {
            get {
                return this.dhcid_ttlField;
            }
            set {
                this.dhcid_ttlField = value;
                this.RaisePropertyChanged("dhcid_ttl");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dhcid_ttlSpecified {
            get {
                return this.dhcid_ttlFieldSpecified;
            }
            set {
                this.dhcid_ttlFieldSpecified = value;
                this.RaisePropertyChanged("dhcid_ttlSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=15)]
        public int nsap_ttl {
            get {
                return this.nsap_ttlField;
            }
            set {
                this.nsap_ttlField = value;
                this.RaisePropertyChanged("nsap_ttl");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool nsap_ttlSpecified {
            get {
                return this.nsap_ttlFieldSpecified;
            }
            set {
                this.nsap_ttlFieldSpecified = value;
                this.RaisePropertyChanged("nsap_ttlSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=16)]
        public int px_ttl {
            get {
                return this.px_ttlField;
            }
            set {
                this.px_ttlField = value;
                this.RaisePropertyChanged("px_ttl");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool px_ttlSpecified {
            get {
                return this.px_ttlFieldSpecified;
            }
            set {
                this.px_ttlFieldSpecified = value;
                this.RaisePropertyChanged("px_ttlSpecified");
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
