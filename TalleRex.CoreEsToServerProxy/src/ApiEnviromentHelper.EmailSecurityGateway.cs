using System;

namespace TalleRex.CoreEsToServerProxy {
    // The server agent's EmailSecurity routes of the gateway list, mail-log, alias and connection-test calls
    // (ServerClient/EmailSecurityProxy.Gateway.cs), named after IEmailSecurity's methods.
    public partial class ApiEnviromentHelper {
        public Uri EmailSecurityTestConnection => new Uri(_baseUri, "EmailSecurity/TestConnection");
        public Uri EmailSecurityGetDomainLists => new Uri(_baseUri, "EmailSecurity/GetDomainLists");
        public Uri EmailSecurityChangeDomainListEntry => new Uri(_baseUri, "EmailSecurity/ChangeDomainListEntry");
        public Uri EmailSecuritySearchMailLog => new Uri(_baseUri, "EmailSecurity/SearchMailLog");
        public Uri EmailSecurityGetEmailAlias => new Uri(_baseUri, "EmailSecurity/GetEmailAlias");
        public Uri EmailSecurityAddEmailAlias => new Uri(_baseUri, "EmailSecurity/AddEmailAlias");
        public Uri EmailSecurityRemoveEmailAlias => new Uri(_baseUri, "EmailSecurity/RemoveEmailAlias");
    }
}
