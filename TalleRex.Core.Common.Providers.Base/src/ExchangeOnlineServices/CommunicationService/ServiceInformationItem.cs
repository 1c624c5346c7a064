/*
 * One domain's entry, holding the domain name and its service information array. The two-argument
 * constructor takes a dictionary key and value, which is how ServiceInformationList builds its
 * items.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService
{
    [AutoDataContract]
    public class ServiceInformationItem
    {
        /// <summary>
        /// Leaves both properties null.
        /// </summary>
        public ServiceInformationItem()
        {
        }

        public ServiceInformationItem(string key, ServiceInformation[] value)
        {
            DomainName = key;
            ServiceInformations = value;
        }

        public string DomainName { get; set; }

        public ServiceInformation[] ServiceInformations { get; set; }
    }
}
