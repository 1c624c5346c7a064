#pragma warning disable 1591

namespace ElviRa.ServiceHost.Eventing.Events {
    using MSCRM = ElviRa.ServiceHost.CRM2007WebServiceProxy;
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://schemas.microsoft.com/crm/2007/WebServices")]
    public class queueitem : ElviRa.ServiceHost.CRM2007WebServiceProxy.BusinessEntity {
        
        private MSCRM.Lookup createdbyField;
        private MSCRM.CrmDateTime createdonField;
        private MSCRM.CrmDateTime enteredonField;
        private MSCRM.Lookup modifiedbyField;
        private MSCRM.CrmDateTime modifiedonField;
        private MSCRM.Lookup objectidField;
        private MSCRM.EntityNameReference objecttypecodeField;
        private MSCRM.Lookup organizationidField;
        private MSCRM.CrmNumber priorityField;
        private MSCRM.Lookup queueidField;
        private MSCRM.Key queueitemidField;
        private string senderField;
        private MSCRM.CrmNumber stateField;
        private MSCRM.CrmNumber statusField;
        private MSCRM.CrmNumber timezoneruleversionnumberField;
        private string titleField;
        private string torecipientsField;
        private MSCRM.CrmNumber utcconversiontimezonecodeField;
        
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
        
        public MSCRM.CrmDateTime enteredon {
            get {
                return this.enteredonField;
            }
            set {
                this.enteredonField = value;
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
        
        public MSCRM.Lookup objectid {
            get {
                return this.objectidField;
            }
            set {
                this.objectidField = value;
            }
        }
        
        public MSCRM.EntityNameReference objecttypecode {
            get {
                return this.objecttypecodeField;
            }
            set {
                this.objecttypecodeField = value;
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
        
        public MSCRM.CrmNumber priority {
            get {
                return this.priorityField;
            }
            set {
                this.priorityField = value;
            }
        }
        
        public MSCRM.Lookup queueid {
            get {
                return this.queueidField;
            }
            set {
                this.queueidField = value;
            }
        }
        
        public MSCRM.Key queueitemid {
            get {
                return this.queueitemidField;
            }
            set {
                this.queueitemidField = value;
            }
        }
        
        public string sender {
            get {
                return this.senderField;
            }
            set {
                this.senderField = value;
            }
        }
        
        public MSCRM.CrmNumber state {
            get {
                return this.stateField;
            }
            set {
                this.stateField = value;
            }
        }
        
        public MSCRM.CrmNumber status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        public MSCRM.CrmNumber timezoneruleversionnumber {
            get {
                return this.timezoneruleversionnumberField;
            }
            set {
                this.timezoneruleversionnumberField = value;
            }
        }
        
        public string title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        public string torecipients {
            get {
                return this.torecipientsField;
            }
            set {
                this.torecipientsField = value;
            }
        }
        
        public MSCRM.CrmNumber utcconversiontimezonecode {
            get {
                return this.utcconversiontimezonecodeField;
            }
            set {
                this.utcconversiontimezonecodeField = value;
            }
        }
    }
}

#pragma warning restore 1591
