/*
 * One row of a distribution group listing, with five string columns tagged PsObjectProperty.
 */
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class ExchangeOnlineDistributionGroupTableItem
    {
        [PsObjectProperty(null)]
        public string Name { get; set; }

        [PsObjectProperty(null)]
        public string DisplayName { get; set; }

        [PsObjectProperty(null)]
        public string Alias { get; set; }

        /// <summary>
        /// This is the only property here whose C# name differs from its attribute string,
        /// "PrimarySMTPAddress".
        /// </summary>
        [PsObjectProperty("PrimarySMTPAddress")]
        public string EmailAddress { get; set; }

        [PsObjectProperty(null)]
        public string DistinguishedName { get; set; }
    }
}
