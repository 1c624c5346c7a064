using System;

namespace TalleRex.CoreEsToServerProxy {
    // The server agent's MicrosoftOnlineServices routes of the licence calls in Proxy/MicrosoftOnlineServices.Licenses.cs.
    public partial class ApiEnviromentHelper {
        public Uri GetMosSubscriptionsExtra => new Uri(_baseUri, "MicrosoftOnlineServices/GetMosSubscriptionsExtra");
        public Uri ChangeUserLicenseBySkuId => new Uri(_baseUri, "MicrosoftOnlineServices/ChangeUserLicenseBySkuId");
        public Uri RemoveLicenseFromUserBySkuId => new Uri(_baseUri, "MicrosoftOnlineServices/RemoveLicenseFromUserBySkuId");
        public Uri GetUserO365LicensesExtra => new Uri(_baseUri, "MicrosoftOnlineServices/GetUserO365LicensesExtra");
        public Uri GetUserO365LicensesSimple => new Uri(_baseUri, "MicrosoftOnlineServices/GetUserO365LicensesSimple");
        public Uri GetUserO365LicenseExtra => new Uri(_baseUri, "MicrosoftOnlineServices/GetUserO365LicenseExtra");
        public Uri GetNewCommerceOffers => new Uri(_baseUri, "MicrosoftOnlineServices/GetNewCommerceOffers");
        public Uri GetNewCommercePriceList => new Uri(_baseUri, "MicrosoftOnlineServices/GetNewCommercePriceList");
        public Uri GetUsersO365LicensesExtra => new Uri(_baseUri, "MicrosoftOnlineServices/GetUsersO365LicensesExtra");
    }
}
