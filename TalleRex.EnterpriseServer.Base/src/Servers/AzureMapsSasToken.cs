using System;

namespace TalleRex.EnterpriseServer.Base.Servers
{
    /// <summary>
    /// A shared-access token for the Azure Maps web control, or the reason none could be had.
    /// </summary>
    public class AzureMapsSasToken
    {
        public string Token { get; set; }

        public DateTime ExpiresOn { get; set; }

        public string Error { get; set; }
    }
}
