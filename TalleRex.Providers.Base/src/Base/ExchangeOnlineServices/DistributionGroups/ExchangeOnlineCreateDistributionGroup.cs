/*
 * Plain input for creating a distribution group. None of its properties carries a mapping
 * attribute.
 */
using System.Collections.Generic;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups
{
    public class ExchangeOnlineCreateDistributionGroup
    {
        public string Name { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// ManagedBy holds owner identifiers as strings. It is null unless set.
        /// </summary>
        public List<string> ManagedBy { get; set; }

        public DistributionGroupType GroupType { get; set; }
    }
}
