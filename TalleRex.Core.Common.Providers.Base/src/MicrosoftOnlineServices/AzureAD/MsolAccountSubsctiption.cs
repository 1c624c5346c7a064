/*
 * Data holder for one subscription under a license SKU: creation time, trial flag, Guid
 * identifiers, SKU part number, status text and total license count. Every property carries
 * PsObjectProperty, and MsolAccountLicense.Subscriptions holds arrays of this type.
 */
using TalleRex.Core.Common.Attributes;
using System;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    [AutoDataContract]
    public class MsolAccountSubsctiption
    {
        [PsObjectProperty]
        public DateTime DateCreated { get; set; }
        [PsObjectProperty]
        public bool IsTrial { get; set; }
        [PsObjectProperty]
        public Guid ObjectId { get; set; }
        [PsObjectProperty]
        public Guid OcpSubscriptionId { get; set; }
        [PsObjectProperty]
        public Guid SkuId { get; set; }
        [PsObjectProperty]
        public string SkuPartNumber { get; set; }
        [PsObjectProperty]
        public string Status { get; set; }
        [PsObjectProperty]
        public int TotalLicenses { get; set; }
    }
}
