/*
 * Pairs two Guid identifiers for an application; both are value types, so each is Guid.Empty when
 * unset.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class Application
    {
        public Guid ApplicationId { get; set; }
        public Guid ObjectId { get; set; }
    }
}
