/*
 * Extends the base device with its own identifier, owner type, assigned user and last sync time,
 * which stays null when no sync value is set.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class AadManagedDevice : AadDevice
    {
        public string Id { get; set; }
        public AadManagedDeviceOwnerType OwnerType { get; set; }
        public string UserId { get; set; }
        public string UserPrincipalName { get; set; }
        public DateTimeOffset? LastSyncDateTime { get; set; }
        /// <summary>
        /// Held separately from Id, so one managed device carries two distinct identifiers.
        /// </summary>
        public string AzureAdDeviceId { get; set; }
    }
}
