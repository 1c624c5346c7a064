/*
 * String settings read and written by name through the indexer, with GetAllKeys giving the names
 * present.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace TalleRex.EnterpriseServer.Base.Common
{
    public interface IKeyValueBunch
    {
        [XmlIgnore]
        [JsonIgnore]
        string this[string settingName] { get; set; }

        string[] GetAllKeys();
    }
}
