/*
 * Describes a machine's Entra ID (Azure AD) and domain join state, plus tenant details. The four
 * Is* properties classify the machine from the two join flags.
 */
using System;

namespace TalleRex.Desktop.Agent.Common.Service.Model
{
    public class AzureAdInfo
    {
        public bool AzureAdJoined { get; set; }
        public Guid? AzureAdId { get; set; }
        public string TenantId { get; set; }
        public bool DomainJoined { get; set; }
        public string WamDefaultSet { get; set; }

        /// <summary>
        /// The four Is* properties cover every combination of AzureAdJoined and DomainJoined, so
        /// exactly one of them is true for any instance.
        /// </summary>
        public bool IsHybridJoined { get { return AzureAdJoined && DomainJoined; } }

        public bool IsPureEntraJoined { get { return AzureAdJoined && !DomainJoined; } }

        public bool IsPureDomainJoined { get { return !AzureAdJoined && DomainJoined; } }

        public bool IsWorkgroup { get { return !AzureAdJoined && !DomainJoined; } }
    }
}
