/*
 * Alert definition owned by a user id, naming a target resource and resource group, linking an
 * action group and alert type, with enable and customer-level disabling flags. PublishingType
 * starts as Undefined.
 */
using System;
using System.Linq;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class AlertTemplate
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ResourceType { get; set; }
        public string ResourceId { get; set; }
        public string ResourceGroup { get; set; }
        public bool Enabled { get; set; }
        public bool DisablingOnCustomerLevel { get; set; }
        public ActionGroupEntity ActionGroupEntity { get; set; }
        public AlertType AlertType { get; set; }
        public string EmailAddresses
        {
            get
            {
                // Builds a semicolon-separated list of receiver addresses sorted by address, e.g.
                // b and a give "a;b"; a null group, a null receiver list or an empty list yields
                // an empty string.
                return ActionGroupEntity?.EmailReceivers?.OrderBy(r => r.EmailAddress)
                    .Aggregate("", (s, receiver) => s + $"{receiver.EmailAddress};")
                    .TrimEnd(';') ?? "";
            }
        }
        public PublishingType PublishingType { get; set; } = PublishingType.Undefined;
    }
}
