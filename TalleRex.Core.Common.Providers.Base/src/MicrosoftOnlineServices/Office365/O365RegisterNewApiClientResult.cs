/*
 * Result of registering a new API client, returning the client id and its secret.
 */
using System;
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.ResultObjects;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    public class O365RegisterNewApiClientResult : ResultObject
    {
        public Guid ClientId { get; set; }
        public string ClientSecret { get; set; }
    }
}
