/*
 * Holds the settings shared by every alert kind: owner, name, description, target resource and
 * group, Azure rule ids, enabled flags, action group, alert type and publishing type.
 */
using System;
using System.Linq;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class AlertTemplate
    {
        #region Constructors

        /// <summary>
        /// Starts every new template with PublishingType.Undefined.
        /// </summary>
        public AlertTemplate()
        {
            PublishingType = PublishingType.Undefined;
        }

        #endregion

        #region Properties

        public int Id { get; set; }
        public int UserId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ResourceType { get; set; }
        public string ResourceId { get; set; }
        public string ResourceGroup { get; set; }
        public string AzureRuleId { get; set; }
        public string AzureTargetResourceId { get; set; }
        public int? ImportedFromItemId { get; set; }
        public bool Enabled { get; set; }
        public bool DisablingOnCustomerLevel { get; set; }
        public ActionGroupObject ActionGroupEntity { get; set; }
        public string EmailAddresses
        {
            // get all entity emails, create sorted string list 
            get
            {
                // Yields "" when the action group or its receiver list is null; otherwise
                // addresses are ordered with the default string comparer and joined by ';', so
                // receivers "b" and "a" give "a;b". TrimEnd drops every trailing ';', not only the
                // final separator.
                return this.ActionGroupEntity?.EmailReceivers?.OrderBy(r => r.EmailAddress).Aggregate("", (s, receiver) => s + receiver.EmailAddress + ";").TrimEnd(';') ?? "";
            }
        }
        public AlertType AlertType { get; set; }
        public PublishingType PublishingType { get; set; }

        #endregion
    }
}
