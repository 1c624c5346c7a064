/*
 * Data holder for one license SKU of an account: account and SKU identifiers, the SKU part number,
 * a target class, and unit counts split into active, consumed, locked out, suspended and warning.
 * Every property except Subscriptions carries PsObjectProperty, and both list properties start as
 * null.
 */
using TalleRex.Core.Common.Attributes;
using System;
using System.Collections.Generic;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    [AutoDataContract]
    public class MsolAccountLicense
    {
        [PsObjectProperty]
        public string AccountName { get; set; }
        [PsObjectProperty]
        public Guid AccountObjectId { get; set; }
        [PsObjectProperty]
        public string AccountSkuId { get; set; }
        [PsObjectProperty]
        public int ActiveUnits { get; set; }
        [PsObjectProperty]
        public int ConsumedUnits { get; set; }
        [PsObjectProperty]
        public int LockedOutUnits { get; set; }
        [PsObjectProperty]
        public Guid SkuId { get; set; }
        [PsObjectProperty]
        public string SkuPartNumber { get; set; }
        [PsObjectProperty]
        public List<Guid> SubscriptionIds { get; set; }
        /// <summary>
        /// Holds the full subscription objects, while SubscriptionIds holds only Guids; nothing in
        /// this class keeps the two in step, so code that changes one must update the other.
        /// </summary>
        public MsolAccountSubsctiption[] Subscriptions { get; set; }
        [PsObjectProperty]
        public string TargetClass { get; set; }
        [PsObjectProperty]
        public int SuspendedUnits { get; set; }
        [PsObjectProperty]
        public int WarningUnits { get; set; }
    }
}
