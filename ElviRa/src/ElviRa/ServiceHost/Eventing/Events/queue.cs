#pragma warning disable 1591

namespace ElviRa.ServiceHost.Eventing.Events {
    using System.Xml.Serialization;
    using MSCRM = ElviRa.ServiceHost.CRM2007WebServiceProxy;
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [XmlType(Namespace = "http://schemas.microsoft.com/crm/2007/WebServices")]
    public class queue : ElviRa.ServiceHost.CRM2007WebServiceProxy.BusinessEntity {
        
        private MSCRM.CrmBoolean allowemailcredentialsField;
        private MSCRM.Lookup businessunitidField;
        private MSCRM.Lookup createdbyField;
        private MSCRM.CrmDateTime createdonField;
        private string descriptionField;
        private string emailaddressField;
        private string emailpasswordField;
        private string emailusernameField;
        private MSCRM.CrmBoolean ignoreunsolicitedemailField;
        private MSCRM.Picklist incomingemaildeliverymethodField;
        private MSCRM.Picklist incomingemailfilteringmethodField;
        private MSCRM.CrmBoolean isfaxqueueField;
        private MSCRM.Lookup modifiedbyField;
        private MSCRM.CrmDateTime modifiedonField;
        private string nameField;
        private MSCRM.Lookup organizationidField;
        private MSCRM.Picklist outgoingemaildeliverymethodField;
        private MSCRM.Lookup primaryuseridField;
        private MSCRM.Key queueidField;
        private MSCRM.CrmNumber queuesemanticsField;
        private MSCRM.Picklist queuetypecodeField;
        
        public MSCRM.CrmBoolean allowemailcredentials {
            get {
                return this.allowemailcredentialsField;
            }
            set {
                this.allowemailcredentialsField = value;
            }
        }
        
        public MSCRM.Lookup businessunitid {
            get {
                return this.businessunitidField;
            }
            set {
                this.businessunitidField = value;
            }
        }
        
        public MSCRM.Lookup createdby {
            get {
                return this.createdbyField;
            }
            set {
                this.createdbyField = value;
            }
        }
        
        public MSCRM.CrmDateTime createdon {
            get {
                return this.createdonField;
            }
            set {
                this.createdonField = value;
            }
        }
        
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        public string emailaddress {
            get {
                return this.emailaddressField;
            }
            set {
                this.emailaddressField = value;
            }
        }
        
        public string emailpassword {
            get {
                return this.emailpasswordField;
            }
            set {
                this.emailpasswordField = value;
            }
        }
        
        public string emailusername {
            get {
                return this.emailusernameField;
            }
            set {
                this.emailusernameField = value;
            }
        }
        
        public MSCRM.CrmBoolean ignoreunsolicitedemail {
            get {
                return this.ignoreunsolicitedemailField;
            }
            set {
                this.ignoreunsolicitedemailField = value;
            }
        }
        
        public MSCRM.Picklist incomingemaildeliverymethod {
            get {
                return this.incomingemaildeliverymethodField;
            }
            set {
                this.incomingemaildeliverymethodField = value;
            }
        }
        
        public MSCRM.Picklist incomingemailfilteringmethod {
            get {
                return this.incomingemailfilteringmethodField;
            }
            set {
                this.incomingemailfilteringmethodField = value;
            }
        }
        
        public MSCRM.CrmBoolean isfaxqueue {
            get {
                return this.isfaxqueueField;
            }
            set {
                this.isfaxqueueField = value;
            }
        }
        
        public MSCRM.Lookup modifiedby {
            get {
                return this.modifiedbyField;
            }
            set {
                this.modifiedbyField = value;
            }
        }
        
        public MSCRM.CrmDateTime modifiedon {
            get {
                return this.modifiedonField;
            }
            set {
                this.modifiedonField = value;
            }
        }
        
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public MSCRM.Lookup organizationid {
            get {
                return this.organizationidField;
            }
            set {
                this.organizationidField = value;
            }
        }
        
        public MSCRM.Picklist outgoingemaildeliverymethod {
            get {
                return this.outgoingemaildeliverymethodField;
            }
            set {
                this.outgoingemaildeliverymethodField = value;
            }
        }
        
        public MSCRM.Lookup primaryuserid {
            get {
                return this.primaryuseridField;
            }
            set {
                this.primaryuseridField = value;
            }
        }
        
        public MSCRM.Key queueid {
            get {
                return this.queueidField;
            }
            set {
                this.queueidField = value;
            }
        }
        
        public MSCRM.CrmNumber queuesemantics {
            get {
                return this.queuesemanticsField;
            }
            set {
                this.queuesemanticsField = value;
            }
        }
        
        public MSCRM.Picklist queuetypecode {
            get {
                return this.queuetypecodeField;
            }
            set {
                this.queuetypecodeField = value;
            }
        }
    }
}

#pragma warning restore 1591
