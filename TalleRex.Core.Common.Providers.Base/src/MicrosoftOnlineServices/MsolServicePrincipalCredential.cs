/*
 * Describes a service principal credential by key id and validity window; all three are nullable,
 * so any may be absent.
 */
using System;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices
{
    [AutoDataContract]
    public class MsolServicePrincipalCredential
    {
        public Guid? KeyId { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
