#pragma warning disable 1591

namespace ElviRa.ServiceHost.Eventing.Events {
    using System.Xml.Serialization;
    using MSCRM = ElviRa.ServiceHost.CRM2007WebServiceProxy;
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [XmlType(Namespace = "http://schemas.microsoft.com/crm/2007/WebServices")]
    public class quoteclose : ElviRa.ServiceHost.CRM2007WebServiceProxy.BusinessEntity {
        
        private MSCRM.Key activityidField;
        private MSCRM.CrmNumber actualdurationminutesField;
        private MSCRM.CrmDateTime actualendField;
        private MSCRM.CrmDateTime actualstartField;
        private string categoryField;
        private MSCRM.Lookup createdbyField;
        private MSCRM.CrmDateTime createdonField;
        private string descriptionField;
        private MSCRM.CrmNumber importsequencenumberField;
        private MSCRM.CrmBoolean isbilledField;
        private MSCRM.CrmBoolean isworkflowcreatedField;
        private MSCRM.Lookup modifiedbyField;
        private MSCRM.CrmDateTime modifiedonField;
        private MSCRM.CrmDateTime overriddencreatedonField;
        private MSCRM.Owner owneridField;
        private MSCRM.Lookup owningbusinessunitField;
        private MSCRM.Lookup quoteidField;
        private string quotenumberField;
        private MSCRM.CrmNumber revisionField;
        private MSCRM.CrmNumber scheduleddurationminutesField;
        private MSCRM.CrmDateTime scheduledendField;
        private MSCRM.CrmDateTime scheduledstartField;
        private MSCRM.Lookup serviceidField;
        private QuoteCloseStateInfo statecodeField;
        private MSCRM.Status statuscodeField;
        private string subcategoryField;
        private string subjectField;
        private MSCRM.CrmNumber timezoneruleversionnumberField;
        private MSCRM.CrmNumber utcconversiontimezonecodeField;

        public MSCRM.Key activityid {
            get {
                return this.activityidField;
            }
            set {
                this.activityidField = value;
            }
        }
        
        public MSCRM.CrmNumber actualdurationminutes {
            get {
                return this.actualdurationminutesField;
            }
            set {
                this.actualdurationminutesField = value;
            }
        }
        
        public MSCRM.CrmDateTime actualend {
            get {
                return this.actualendField;
            }
            set {
                this.actualendField = value;
            }
        }
        
        public MSCRM.CrmDateTime actualstart {
            get {
                return this.actualstartField;
            }
            set {
                this.actualstartField = value;
            }
        }
        
        public string category {
            get {
                return this.categoryField;
            }
            set {
                this.categoryField = value;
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
        
        public MSCRM.CrmNumber importsequencenumber {
            get {
                return this.importsequencenumberField;
            }
            set {
                this.importsequencenumberField = value;
            }
        }
        
        public MSCRM.CrmBoolean isbilled {
            get {
                return this.isbilledField;
            }
            set {
                this.isbilledField = value;
            }
        }
        
        public MSCRM.CrmBoolean isworkflowcreated {
            get {
                return this.isworkflowcreatedField;
            }
            set {
                this.isworkflowcreatedField = value;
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
        
        public MSCRM.CrmDateTime overriddencreatedon {
            get {
                return this.overriddencreatedonField;
            }
            set {
                this.overriddencreatedonField = value;
            }
        }
        
        public MSCRM.Owner ownerid {
            get {
                return this.owneridField;
            }
            set {
                this.owneridField = value;
            }
        }
        
        public MSCRM.Lookup owningbusinessunit {
            get {
                return this.owningbusinessunitField;
            }
            set {
                this.owningbusinessunitField = value;
            }
        }
        
        public MSCRM.Lookup quoteid {
            get {
                return this.quoteidField;
            }
            set {
                this.quoteidField = value;
            }
        }
        
        public string quotenumber {
            get {
                return this.quotenumberField;
            }
            set {
                this.quotenumberField = value;
            }
        }
        
        public MSCRM.CrmNumber revision {
            get {
                return this.revisionField;
            }
            set {
                this.revisionField = value;
            }
        }
        
        public MSCRM.CrmNumber scheduleddurationminutes {
            get {
                return this.scheduleddurationminutesField;
            }
            set {
                this.scheduleddurationminutesField = value;
            }
        }
        
        public MSCRM.CrmDateTime scheduledend {
            get {
                return this.scheduledendField;
            }
            set {
                this.scheduledendField = value;
            }
        }
        
        public MSCRM.CrmDateTime scheduledstart {
            get {
                return this.scheduledstartField;
            }
            set {
                this.scheduledstartField = value;
            }
        }
        
        public MSCRM.Lookup serviceid {
            get {
                return this.serviceidField;
            }
            set {
                this.serviceidField = value;
            }
        }
        
        public QuoteCloseStateInfo statecode {
            get {
                return this.statecodeField;
            }
            set {
                this.statecodeField = value;
            }
        }
        
        public MSCRM.Status statuscode {
            get {
                return this.statuscodeField;
            }
            set {
                this.statuscodeField = value;
            }
        }
        
        public string subcategory {
            get {
                return this.subcategoryField;
            }
            set {
                this.subcategoryField = value;
            }
        }
        
        public string subject {
            get {
                return this.subjectField;
            }
            set {
                this.subjectField = value;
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
        
        public MSCRM.CrmNumber utcconversiontimezonecode {
            get {
                return this.utcconversiontimezonecodeField;
            }
            set {
                this.utcconversiontimezonecodeField = value;
            }
        }
    }
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [XmlType(Namespace = "http://schemas.microsoft.com/crm/2007/WebServices")]
    public class QuoteCloseStateInfo {
        
        private string formattedvalueField;
        
        private MSCRM.QuoteCloseState valueField;
        
        [XmlAttribute]
        public string formattedvalue {
            get {
                return this.formattedvalueField;
            }
            set {
                this.formattedvalueField = value;
            }
        }
        
        [XmlText]
        public MSCRM.QuoteCloseState Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [XmlType(Namespace = "http://schemas.microsoft.com/crm/2007/WebServices")]
    public class QuoteStateInfo {
        
        private string formattedvalueField;
        
        private MSCRM.QuoteState valueField;
        
        [XmlAttribute] 
        public string formattedvalue {
            get {
                return this.formattedvalueField;
            }
            set {
                this.formattedvalueField = value;
            }
        }

        [XmlText]
        public MSCRM.QuoteState Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }

}

#pragma warning restore 1591
