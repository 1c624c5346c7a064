using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365
{
    /// <summary>
    /// Client credentials for a new API client, carried alongside the base result status.
    /// </summary>
    public class O365RegisterNewApiClientResult : ResultObjects.ResultObject
    {
        public Guid ClientId { get; set; }

        public string ClientSecret { get; set; }
    }
}
