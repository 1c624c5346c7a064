#pragma warning disable 1591

namespace ElviRa.ServiceHost.Eventing.Events {
    using MSCRM = ElviRa.ServiceHost.CRM2007WebServiceProxy;
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://schemas.microsoft.com/crm/2007/WebServices")]
    public class quarterlyfiscalcalendar : ElviRa.ServiceHost.CRM2007WebServiceProxy.BusinessEntity {
        
        private MSCRM.Lookup businessunitidField;
        private MSCRM.Lookup createdbyField;
        private MSCRM.CrmDateTime createdonField;
        private MSCRM.CrmDateTime effectiveonField;
        private MSCRM.CrmDecimal exchangerateField;
        private MSCRM.CrmNumber fiscalperiodtypeField;
        private MSCRM.Lookup modifiedbyField;
        private MSCRM.CrmDateTime modifiedonField;
        private MSCRM.CrmMoney quarter1Field;
        private MSCRM.CrmMoney quarter1_baseField;
        private MSCRM.CrmMoney quarter2Field;
        private MSCRM.CrmMoney quarter2_baseField;
        private MSCRM.CrmMoney quarter3Field;
        private MSCRM.CrmMoney quarter3_baseField;
        private MSCRM.CrmMoney quarter4Field;
        private MSCRM.CrmMoney quarter4_baseField;
        private MSCRM.Lookup salespersonidField;
        private MSCRM.CrmNumber timezoneruleversionnumberField;
        private MSCRM.Lookup transactioncurrencyidField;
        private MSCRM.Key userfiscalcalendaridField;
        private MSCRM.CrmNumber utcconversiontimezonecodeField;
        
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
        
        public MSCRM.CrmDateTime effectiveon {
            get {
                return this.effectiveonField;
            }
            set {
                this.effectiveonField = value;
            }
        }
        
        public MSCRM.CrmDecimal exchangerate {
            get {
                return this.exchangerateField;
            }
            set {
                this.exchangerateField = value;
            }
        }
        
        public MSCRM.CrmNumber fiscalperiodtype {
            get {
                return this.fiscalperiodtypeField;
            }
            set {
                this.fiscalperiodtypeField = value;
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

        public MSCRM.CrmMoney quarter1 {
            get {
                return this.quarter1Field;
            }
            set {
                this.quarter1Field = value;
            }
        }
        
        public MSCRM.CrmMoney quarter1_base {
            get {
                return this.quarter1_baseField;
            }
            set {
                this.quarter1_baseField = value;
            }
        }
        
        public MSCRM.CrmMoney quarter2 {
            get {
                return this.quarter2Field;
            }
            set {
                this.quarter2Field = value;
            }
        }
        
        public MSCRM.CrmMoney quarter2_base {
            get {
                return this.quarter2_baseField;
            }
            set {
                this.quarter2_baseField = value;
            }
        }
        
        public MSCRM.CrmMoney quarter3 {
            get {
                return this.quarter3Field;
            }
            set {
                this.quarter3Field = value;
            }
        }
        
        public MSCRM.CrmMoney quarter3_base {
            get {
                return this.quarter3_baseField;
            }
            set {
                this.quarter3_baseField = value;
            }
        }
        
        public MSCRM.CrmMoney quarter4 {
            get {
                return this.quarter4Field;
            }
            set {
                this.quarter4Field = value;
            }
        }
        
        public MSCRM.CrmMoney quarter4_base {
            get {
                return this.quarter4_baseField;
            }
            set {
                this.quarter4_baseField = value;
            }
        }

        public MSCRM.Lookup salespersonid {
            get {
                return this.salespersonidField;
            }
            set {
                this.salespersonidField = value;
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
        
        public MSCRM.Lookup transactioncurrencyid {
            get {
                return this.transactioncurrencyidField;
            }
            set {
                this.transactioncurrencyidField = value;
            }
        }
        
        public MSCRM.Key userfiscalcalendarid {
            get {
                return this.userfiscalcalendaridField;
            }
            set {
                this.userfiscalcalendaridField = value;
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
