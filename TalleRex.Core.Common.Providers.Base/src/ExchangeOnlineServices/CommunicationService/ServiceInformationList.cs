/*
 * Flattens a dictionary of service information keyed by domain into an array of items, which Infos
 * exposes.
 */
using TalleRex.Core.Common.Attributes;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService
{
    [AutoDataContract]
    public class ServiceInformationList
    {
        /// <summary>
        /// Leaves Infos null.
        /// </summary>
        public ServiceInformationList()
        {
        }

        public ServiceInformationList(Dictionary<string, ServiceInformation[]> serviceInformations)
        {
            // Produces one item per dictionary entry, in the dictionary's enumeration order; a
            // null dictionary makes Select throw ArgumentNullException.
            Infos = serviceInformations.Select(d =>
                    new ServiceInformationItem(d.Key, d.Value))
                .ToArray();
        }

        public ServiceInformationItem[] Infos { get; set; }
    }
}
