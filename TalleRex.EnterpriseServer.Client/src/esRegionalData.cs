namespace TalleRex.EnterpriseServer {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using System.ServiceModel;

    /// <summary>
    /// Represents a client for retrieving region-based and location-based data.
    /// </summary>
    [TalleRex.Core.Web.SecurityPolicyAttribute("CommonPolicy")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [WebServiceBindingAttribute(Name="esRegionalDataSoap", Namespace="http://elvilio/TalleRex/enterpriseserver")]
    public class esRegionalData : TalleRex.Core.Web.ServiceProxy, IesRegionalDataContract {
        /// <summary>
        /// Initializes a new instance of an enterprise regional data service.
        /// </summary>
        public esRegionalData() {
            this.Url = "http://localhost/esRegionalData.asmx";
            this.Configure(null);
        }

        /// <summary>
        /// Initializes a new instance of an enterprise regional data service, with configuration specified as a <see cref="TalleRex.Core.Web.IServiceProxyConfiguration" />.
        /// </summary>
        /// <param name="config">A <see cref="TalleRex.Core.Web.IServiceProxyConfiguration" /> object containing information about the settings and client credentials used to configure the web service.</param>
        public esRegionalData(TalleRex.Core.Web.IServiceProxyConfiguration config) {
            this.Url = "http://localhost/esRegionalData.asmx";
            this.Configure(config);
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAllCountries", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Country[] GetAllCountries() {
            object[] results = this.Invoke("GetAllCountries", new object[0]);
            return ((Country[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetStatesByCountryId", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public State[] GetStatesByCountryId(int countryId) {
            object[] results = this.Invoke("GetStatesByCountryId", new object[] {
                        countryId});
            return ((State[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetStatesByCountryCode", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public State[] GetStatesByCountryCode(string countryCode) {
            object[] results = this.Invoke("GetStatesByCountryCode", new object[] {
                        countryCode});
            return ((State[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDefaultCountry", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetDefaultCountry() {
            object[] results = this.Invoke("GetDefaultCountry", new object[0]);
            return ((string)(results[0]));
        }

        public async System.Threading.Tasks.Task<Country[]> GetAllCountriesAsync() {
            object[] result = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetAllCountries", new object[0])));
            return ((Country[])(result[0]));
        }

        public async System.Threading.Tasks.Task<State[]> GetStatesByCountryIdAsync(int countryId) {
            object[] args = new object[] {
                    countryId};
            object[] result = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetStatesByCountryId", args)));
            return ((State[])(result[0]));
        }

        public async System.Threading.Tasks.Task<State[]> GetStatesByCountryCodeAsync(string countryCode) {
            object[] args = new object[] {
                    countryCode};
            object[] result = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetStatesByCountryCode", args)));
            return ((State[])(result[0]));
        }

        public async System.Threading.Tasks.Task<string> GetDefaultCountryAsync() {
            object[] result = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetDefaultCountry", new object[0])));
            return ((string)(result[0]));
        }
    }
}
