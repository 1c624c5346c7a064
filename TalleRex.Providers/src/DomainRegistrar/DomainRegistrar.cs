namespace TalleRex.Providers.DomainRegistrar {
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System;
    using System.Threading.Tasks;
    using TalleRex.Providers.DNS;
using TalleRex.Core.Web;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItemAttribute(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="DomainRegistrarSoap", Namespace="http://elvilio/TalleRex/server/")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    public class DomainRegistrar : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IDomainRegistrarContract {

		    public DomainRegistrar() : base() {
			    this.Url = "http://localhost/DomainRegistrar.asmx";
		        this.Configure(null);
		    }
		
		    public DomainRegistrar(TalleRex.Core.Web.IServiceProxyConfiguration config) :
			        base() {
			    this.Url = "http://localhost/DomainRegistrar.asmx";
		        this.Configure(config);
		    }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/TestSettings", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void TestSettings(TalleRex.Providers.DomainRegistrar.Godaddy.GodaddySettings stgs) {
            object[] results = this.Invoke("TestSettings", new object[] {
                        stgs});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/CheckDomain", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public DomainAvailableResult CheckDomain(string domain, bool forTransfer) {
            object[] results = this.Invoke("CheckDomain", new object[] {
                        domain,
                        forTransfer});
            return ((DomainAvailableResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/ValidateContact", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void ValidateContact(Contact contact, string domain) {
            object[] results = this.Invoke("ValidateContact", new object[] {
                        contact,
                        domain});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/ValidatePurchase", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void ValidatePurchase(string domain, Contact registrant, bool autoRenew, int periodYears, bool privacy) {
            object[] results = this.Invoke("ValidatePurchase", new object[] {
                        domain,
                        registrant,
                        autoRenew,
                        periodYears,
                        privacy});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/UpdateAllContacts", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void UpdateAllContacts(string shopperId, string domain, Contact registrant) {
            object[] results = this.Invoke("UpdateAllContacts", new object[] {
                        shopperId,
                        domain,
                        registrant});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DeleteDomain", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void DeleteDomain(string shopperId, string domain) {
            object[] results = this.Invoke("DeleteDomain", new object[] {
                        shopperId,
                        domain});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/UpdateDomain", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void UpdateDomain(string shopperId, string domain, System.Nullable<bool> locked, string[] nameServers, System.Nullable<bool> renewAuto, string subaccountId) {
            object[] results = this.Invoke("UpdateDomain", new object[] {
                        shopperId,
                        domain,
                        locked,
                        nameServers,
                        renewAuto,
                        subaccountId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetRegistredDomain", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public RegistredDomain GetRegistredDomain(string shopperId, string domain) {
            object[] results = this.Invoke("GetRegistredDomain", new object[] {
                        shopperId,
                        domain});
            return ((RegistredDomain)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/OrderDomainRenewal", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public string OrderDomainRenewal(string user, string domain, int period) {
            object[] results = this.Invoke("OrderDomainRenewal", new object[] {
                        user,
                        domain,
                        period});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/OrderDomainTransfer", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public string OrderDomainTransfer(string shopperId, string domain, int period, bool renewAuto, bool privacy, string authInfo, string registratorName) {
            object[] results = this.Invoke("OrderDomainTransfer", new object[] {
                        shopperId,
                        domain,
                        period,
                        renewAuto,
                        privacy,
                        authInfo,
                        registratorName});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DeleteDomainPrivacy", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void DeleteDomainPrivacy(string shopperId, string domain) {
            object[] results = this.Invoke("DeleteDomainPrivacy", new object[] {
                        shopperId,
                        domain});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/OrderDomainPrivacy", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public string OrderDomainPrivacy(string shopperId, string domain, string registratorName) {
            object[] results = this.Invoke("OrderDomainPrivacy", new object[] {
                        shopperId,
                        domain,
                        registratorName});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetDnsRecords", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Xml.Serialization.XmlInclude(typeof(DnsSOARecord))]
        public DnsRecord[] GetDnsRecords(string shopperId, string domain, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<DnsRecordType> type, string name, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> offset, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> limit) {
            object[] results = this.Invoke("GetDnsRecords", new object[] {
                        shopperId,
                        domain,
                        type,
                        name,
                        offset,
                        limit});
            return ((DnsRecord[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/UpdateDnsRecords", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Xml.Serialization.XmlInclude(typeof(DnsSOARecord))]
        public void UpdateDnsRecords(string shopperId, string domain, DnsRecordType type, string name, DnsRecord[] records) {
            object[] results = this.Invoke("UpdateDnsRecords", new object[] {
                        shopperId,
                        domain,
                        type,
                        name,
                        records});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/UpdateAllDnsRecords", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Xml.Serialization.XmlInclude(typeof(DnsSOARecord))]
        public void UpdateAllDnsRecords(string shopperId, string domain, DnsRecord[] records) {
            object[] results = this.Invoke("UpdateAllDnsRecords", new object[] {
                        shopperId,
                        domain,
                        records});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/UpdateDnsRecordsByType", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Xml.Serialization.XmlInclude(typeof(DnsSOARecord))]
        public void UpdateDnsRecordsByType(string shopperId, string domain, DnsRecordType type, DnsRecord[] records) {
            object[] results = this.Invoke("UpdateDnsRecordsByType", new object[] {
                        shopperId,
                        domain,
                        type,
                        records});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/UpdateContacts", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void UpdateContacts(string shopperId, string domain, Contact contactRegistrant, Contact contactAdmin, Contact contactTech, Contact contactBilling) {
            object[] results = this.Invoke("UpdateContacts", new object[] {
                        shopperId,
                        domain,
                        contactRegistrant,
                        contactAdmin,
                        contactTech,
                        contactBilling});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetRegistredDomains", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public RegistredDomain[] GetRegistredDomains(string shopperId) {
            object[] results = this.Invoke("GetRegistredDomains", new object[] {
                        shopperId});
            return ((RegistredDomain[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetAvailablePeriods", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public int[] GetAvailablePeriods() {
            object[] results = this.Invoke("GetAvailablePeriods", new object[0]);
            return ((int[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetAvailableTopLevelDomains", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public TopLevelDomain[] GetAvailableTopLevelDomains() {
            object[] results = this.Invoke("GetAvailableTopLevelDomains", new object[0]);
            return ((TopLevelDomain[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetAgreements", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public DomainAgreement[] GetAgreements(string domain, bool privacy, bool forTransfer) {
            object[] results = this.Invoke("GetAgreements", new object[] {
                        domain,
                        privacy,
                        forTransfer});
            return ((DomainAgreement[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/CreateShopper", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public string CreateShopper(Shopper shopper, string password) {
            object[] results = this.Invoke("CreateShopper", new object[] {
                        shopper,
                        password});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/UpdateShopper", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void UpdateShopper(string shopperId, Shopper shopper) {
            object[] results = this.Invoke("UpdateShopper", new object[] {
                        shopperId,
                        shopper});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/RegisterDomain", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public string RegisterDomain(string shopperId, string domain, Contact registrant, bool autoRenew, int periodYears, bool privacy) {
            object[] results = this.Invoke("RegisterDomain", new object[] {
                        shopperId,
                        domain,
                        registrant,
                        autoRenew,
                        periodYears,
                        privacy});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetDefaultNameServers", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public string[] GetDefaultNameServers() {
            object[] results = this.Invoke("GetDefaultNameServers", new object[0]);
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/Suggest", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public string[] Suggest(string shopperId, string query, string country, string city, string[] tlds, System.Nullable<int> count) {
            object[] results = this.Invoke("Suggest", new object[] {
                        shopperId,
                        query,
                        country,
                        city,
                        tlds,
                        count});
            return ((string[])(results[0]));
        }

        /// <remarks/>
        public async Task TestSettingsAsync(TalleRex.Providers.DomainRegistrar.Godaddy.GodaddySettings stgs) {
            object[] results = await this.InvokeTaskAsync("TestSettings", new object[] {
                        stgs});
        }

		/// <remarks/>
		public async Task<DomainAvailableResult> CheckDomainAsync(string domain, bool forTransfer) {
			object[] results = await this.InvokeTaskAsync("CheckDomain", new object[] {
						domain,
						forTransfer});
			return ((DomainAvailableResult)(results[0]));
		}
		
		/// <remarks/>
		public async Task ValidateContactAsync(Contact contact, string domain) {
			object[] results = await this.InvokeTaskAsync("ValidateContact", new object[] {
						contact,
						domain});
		}
		
		/// <remarks/>
		public async Task ValidatePurchaseAsync(string domain, Contact registrant, bool autoRenew, int periodYears, bool privacy) {
			object[] results = await this.InvokeTaskAsync("ValidatePurchase", new object[] {
						domain,
						registrant,
						autoRenew,
						periodYears,
						privacy});
		}
		
		/// <remarks/>
		public async Task UpdateAllContactsAsync(string shopperId, string domain, Contact registrant) {
			object[] results = await this.InvokeTaskAsync("UpdateAllContacts", new object[] {
						shopperId,
						domain,
						registrant});
		}
		
		/// <remarks/>
		public async Task DeleteDomainAsync(string shopperId, string domain) {
			object[] results = await this.InvokeTaskAsync("DeleteDomain", new object[] {
						shopperId,
						domain});
		}
		
		/// <remarks/>
		public async Task UpdateDomainAsync(string shopperId, string domain, System.Nullable<bool> locked, string[] nameServers, System.Nullable<bool> renewAuto, string subaccountId) {
			object[] results = await this.InvokeTaskAsync("UpdateDomain", new object[] {
						shopperId,
						domain,
						locked,
						nameServers,
						renewAuto,
						subaccountId});
		}
		
		/// <remarks/>
		public async Task<RegistredDomain> GetRegistredDomainAsync(string shopperId, string domain) {
			object[] results = await this.InvokeTaskAsync("GetRegistredDomain", new object[] {
						shopperId,
						domain});
			return ((RegistredDomain)(results[0]));
		}
		
		/// <remarks/>
		public async Task<string> OrderDomainRenewalAsync(string user, string domain, int period) {
			object[] results = await this.InvokeTaskAsync("OrderDomainRenewal", new object[] {
						user,
						domain,
						period});
			return ((string)(results[0]));
		}
		
		/// <remarks/>
		public async Task<string> OrderDomainTransferAsync(string shopperId, string domain, int period, bool renewAuto, bool privacy, string authInfo, string registratorName) {
			object[] results = await this.InvokeTaskAsync("OrderDomainTransfer", new object[] {
						shopperId,
						domain,
						period,
						renewAuto,
						privacy,
						authInfo,
						registratorName});
			return ((string)(results[0]));
		}
		
		/// <remarks/>
		public async Task DeleteDomainPrivacyAsync(string shopperId, string domain) {
			object[] results = await this.InvokeTaskAsync("DeleteDomainPrivacy", new object[] {
						shopperId,
						domain});
		}
		
		/// <remarks/>
		public async Task<string> OrderDomainPrivacyAsync(string shopperId, string domain, string registratorName) {
			object[] results = await this.InvokeTaskAsync("OrderDomainPrivacy", new object[] {
						shopperId,
						domain,
						registratorName});
			return ((string)(results[0]));
		}
		
		/// <remarks/>
		public async Task<DnsRecord[]> GetDnsRecordsAsync(string shopperId, string domain, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<DnsRecordType> type, string name, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> offset, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> limit) {
			object[] results = await this.InvokeTaskAsync("GetDnsRecords", new object[] {
						shopperId,
						domain,
						type,
						name,
						offset,
						limit});
			return ((DnsRecord[])(results[0]));
		}
		
		/// <remarks/>
		public async Task UpdateDnsRecordsAsync(string shopperId, string domain, DnsRecordType type, string name, DnsRecord[] records) {
			object[] results = await this.InvokeTaskAsync("UpdateDnsRecords", new object[] {
						shopperId,
						domain,
						type,
						name,
						records});
		}
		
		/// <remarks/>
		public async Task UpdateAllDnsRecordsAsync(string shopperId, string domain, DnsRecord[] records) {
			object[] results = await this.InvokeTaskAsync("UpdateAllDnsRecords", new object[] {
						shopperId,
						domain,
						records});
		}
		
		/// <remarks/>
		public async Task UpdateDnsRecordsByTypeAsync(string shopperId, string domain, DnsRecordType type, DnsRecord[] records) {
			object[] results = await this.InvokeTaskAsync("UpdateDnsRecordsByType", new object[] {
						shopperId,
						domain,
						type,
						records});
		}
		
		/// <remarks/>
		public async Task UpdateContactsAsync(string shopperId, string domain, Contact contactRegistrant, Contact contactAdmin, Contact contactTech, Contact contactBilling) {
			object[] results = await this.InvokeTaskAsync("UpdateContacts", new object[] {
						shopperId,
						domain,
						contactRegistrant,
						contactAdmin,
						contactTech,
						contactBilling});
		}
		
		/// <remarks/>
		public async Task<RegistredDomain[]> GetRegistredDomainsAsync(string shopperId) {
			object[] results = await this.InvokeTaskAsync("GetRegistredDomains", new object[] {
						shopperId});
			return ((RegistredDomain[])(results[0]));
		}
		
		/// <remarks/>
		public async Task<int[]> GetAvailablePeriodsAsync() {
			object[] results = await this.InvokeTaskAsync("GetAvailablePeriods", new object[0]);
			return ((int[])(results[0]));
		}
		
		/// <remarks/>
		public async Task<TopLevelDomain[]> GetAvailableTopLevelDomainsAsync() {
			object[] results = await this.InvokeTaskAsync("GetAvailableTopLevelDomains", new object[0]);
			return ((TopLevelDomain[])(results[0]));
		}
		
		/// <remarks/>
		public async Task<DomainAgreement[]> GetAgreementsAsync(string domain, bool privacy, bool forTransfer) {
			object[] results = await this.InvokeTaskAsync("GetAgreements", new object[] {
						domain,
						privacy,
						forTransfer});
			return ((DomainAgreement[])(results[0]));
		}
		
		/// <remarks/>
		public async Task<string> CreateShopperAsync(Shopper shopper, string password) {
			object[] results = await this.InvokeTaskAsync("CreateShopper", new object[] {
						shopper,
						password});
			return ((string)(results[0]));
		}
		
		/// <remarks/>
		public async Task UpdateShopperAsync(string shopperId, Shopper shopper) {
			object[] results = await this.InvokeTaskAsync("UpdateShopper", new object[] {
						shopperId,
						shopper});
		}
		
		/// <remarks/>
		public async Task<string> RegisterDomainAsync(string shopperId, string domain, Contact registrant, bool autoRenew, int periodYears, bool privacy) {
			object[] results = await this.InvokeTaskAsync("RegisterDomain", new object[] {
						shopperId,
						domain,
						registrant,
						autoRenew,
						periodYears,
						privacy});
			return ((string)(results[0]));
		}
		
		/// <remarks/>
		public async Task<string[]> GetDefaultNameServersAsync() {
			object[] results = await this.InvokeTaskAsync("GetDefaultNameServers", new object[0]);
			return ((string[])(results[0]));
		}
		
		/// <remarks/>
		public async Task<string[]> SuggestAsync(string shopperId, string query, string country, string city, string[] tlds, System.Nullable<int> count) {
			object[] results = await this.InvokeTaskAsync("Suggest", new object[] {
						shopperId,
						query,
						country,
						city,
						tlds,
						count});
			return ((string[])(results[0]));
		}
    }
}
