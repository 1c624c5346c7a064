/*
 * Describes an Azure resource whose mapped properties carry PsObjectProperty names that differ
 * from the C# names, plus a slash-free form of its name.
 */
using System;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureRM
{
    public class AzureResource
    {
        [PsObjectProperty(Name="ResourceName")]
        public string Name { get; set; }

        public string NameNormalized
        {
            // Each slash becomes a hyphen, so "site/db" gives "site-db"; a null Name throws here.
            get { return Name.Replace("/", "-"); }
        }

        [PsObjectProperty(Name = "ResourceId")]
        public string Id { get; set; }

        [PsObjectProperty(Name = "ResourceType")]
        public string Type { get; set; }

        [PsObjectProperty(Name = "ResourceGroupName")]
        public string GroupName { get; set; }

        [PsObjectProperty]
        public string Location { get; set; }

        /// <summary>
        /// Unlike its neighbours, this property has no PsObjectProperty mark.
        /// </summary>
        public string LocationDisplayname { get; set; }

        [PsObjectProperty]
        public string SubscriptionId { get; set; }
    }
}
