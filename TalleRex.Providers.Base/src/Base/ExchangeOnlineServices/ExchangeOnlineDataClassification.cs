/*
 * Minimal classification record that holds an identity and a name, both tagged
 * PsObjectProperty(null).
 */
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class ExchangeOnlineDataClassification
    {
        [PsObjectProperty(null)]
        public string Identity { get; set; }

        [PsObjectProperty(null)]
        public string Name { get; set; }
    }
}
