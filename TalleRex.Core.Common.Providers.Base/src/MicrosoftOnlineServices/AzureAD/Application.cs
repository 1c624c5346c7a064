/*
 * Pairs two Guid identifiers, ApplicationId and ObjectId, for one application.
 */
using System;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class Application
    {
        public Guid ApplicationId { get; set; }
        public Guid ObjectId { get; set; }
    }
}
