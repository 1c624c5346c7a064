namespace TalleRex.Providers.DNS {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItemAttribute(false)]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    [System.Web.Services.WebServiceBindingAttribute(Name="DNSServerSoap", Namespace="http://elvilio/TalleRex/server/")]
    public class DNSServer : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IDNSServerContract {
        
        public DNSServer() {
            this.Url = "http://localhost/DNSServer.asmx";
            this.Configure(null);
        }

        public DNSServer(TalleRex.Core.Web.IServiceProxyConfiguration config) {
            this.Url = "http://localhost/DNSServer.asmx";
            this.Configure(config);
        }

        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/ZoneExists", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool ZoneExists(string zoneName) {
            object[] results = this.Invoke("ZoneExists", new object[] {
                        zoneName});
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetZones", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetZones() {
            object[] results = this.Invoke("GetZones", new object[0]);
            return ((string[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/AddPrimaryZone", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddPrimaryZone(string zoneName, string[] secondaryServers, string[] notifyServers) {
            this.Invoke("AddPrimaryZone", new object[] {
                        zoneName,
                        secondaryServers,
                        notifyServers});
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/AddSecondaryZone", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddSecondaryZone(string zoneName, string[] masterServers) {
            this.Invoke("AddSecondaryZone", new object[] {
                        zoneName,
                        masterServers});
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DeleteZone", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteZone(string zoneName) {
            this.Invoke("DeleteZone", new object[] {
                        zoneName});
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/UpdateSoaRecord", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateSoaRecord(string zoneName, string host, string primaryNsServer, string primaryPerson) {
            this.Invoke("UpdateSoaRecord", new object[] {
                        zoneName,
                        host,
                        primaryNsServer,
                        primaryPerson});
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetDnsSOARecord", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DnsSOARecord GetDnsSOARecord(string zoneName) {
            object[] results = this.Invoke("GetDnsSOARecord", new object[] {
                        zoneName});
            return ((DnsSOARecord)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/SetDnsSOARecord", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetDnsSOARecord(string zoneName, DnsSOARecord soaRec) {
            this.Invoke("SetDnsSOARecord", new object[] {
                        zoneName,
                        soaRec});
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetZoneRecords", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DnsRecord[] GetZoneRecords(string zoneName) {
            object[] results = this.Invoke("GetZoneRecords", new object[] {
                        zoneName});
            return ((DnsRecord[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/AddZoneRecord", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddZoneRecord(string zoneName, DnsRecord record) {
            this.Invoke("AddZoneRecord", new object[] {
                        zoneName,
                        record});
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DeleteZoneRecord", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteZoneRecord(string zoneName, DnsRecord record) {
            this.Invoke("DeleteZoneRecord", new object[] {
                        zoneName,
                        record});
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/AddZoneRecords", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddZoneRecords(string zoneName, DnsRecord[] records) {
            this.Invoke("AddZoneRecords", new object[] {
                        zoneName,
                        records});
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DeleteZoneRecords", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteZoneRecords(string zoneName, DnsRecord[] records) {
            this.Invoke("DeleteZoneRecords", new object[] {
                        zoneName,
                        records});
        }
        
        public async System.Threading.Tasks.Task<bool> ZoneExistsAsync(string zoneName) {
            object[] results = await this.InvokeTaskAsync("ZoneExists", new object[] {
                        zoneName});
            return ((bool)(results[0]));
        }

        public async System.Threading.Tasks.Task<string[]> GetZonesAsync() {
            object[] results = await this.InvokeTaskAsync("GetZones", new object[0]);
            return ((string[])(results[0]));
        }

        public async System.Threading.Tasks.Task AddPrimaryZoneAsync(string zoneName, string[] secondaryServers, string[] notifyServers) {
            await this.InvokeTaskAsync("AddPrimaryZone", new object[] {
                        zoneName,
                        secondaryServers,
                        notifyServers});
        }

        public async System.Threading.Tasks.Task AddSecondaryZoneAsync(string zoneName, string[] masterServers) {
            await this.InvokeTaskAsync("AddSecondaryZone", new object[] {
                        zoneName,
                        masterServers});
        }

        public async System.Threading.Tasks.Task DeleteZoneAsync(string zoneName) {
            await this.InvokeTaskAsync("DeleteZone", new object[] {
                        zoneName});
        }

        public async System.Threading.Tasks.Task UpdateSoaRecordAsync(string zoneName, string host, string primaryNsServer, string primaryPerson) {
            await this.InvokeTaskAsync("UpdateSoaRecord", new object[] {
                        zoneName,
                        host,
                        primaryNsServer,
                        primaryPerson});
        }

        public async System.Threading.Tasks.Task<DnsSOARecord> GetDnsSOARecordAsync(string zoneName) {
            object[] results = await this.InvokeTaskAsync("GetDnsSOARecord", new object[] {
                        zoneName});
            return ((DnsSOARecord)(results[0]));
        }

        public async System.Threading.Tasks.Task SetDnsSOARecordAsync(string zoneName, DnsSOARecord soaRec) {
            await this.InvokeTaskAsync("SetDnsSOARecord", new object[] {
                        zoneName,
                        soaRec});
        }

        public async System.Threading.Tasks.Task<DnsRecord[]> GetZoneRecordsAsync(string zoneName) {
            object[] results = await this.InvokeTaskAsync("GetZoneRecords", new object[] {
                        zoneName});
            return ((DnsRecord[])(results[0]));
        }

        public async System.Threading.Tasks.Task AddZoneRecordAsync(string zoneName, DnsRecord record) {
            await this.InvokeTaskAsync("AddZoneRecord", new object[] {
                        zoneName,
                        record});
        }

        public async System.Threading.Tasks.Task DeleteZoneRecordAsync(string zoneName, DnsRecord record) {
            await this.InvokeTaskAsync("DeleteZoneRecord", new object[] {
                        zoneName,
                        record});
        }

        public async System.Threading.Tasks.Task AddZoneRecordsAsync(string zoneName, DnsRecord[] records) {
            await this.InvokeTaskAsync("AddZoneRecords", new object[] {
                        zoneName,
                        records});
        }

        public async System.Threading.Tasks.Task DeleteZoneRecordsAsync(string zoneName, DnsRecord[] records) {
            await this.InvokeTaskAsync("DeleteZoneRecords", new object[] {
                        zoneName,
                        records});
        }
    }
}
