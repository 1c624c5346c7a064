using System.IO;
using System.Xml.Serialization;

namespace TalleRex.EnterpriseServer.Base.Common
{
    /// <summary>
    /// XML text of an object and back, with the framework's XmlSerializer.
    /// TalleRex.EnterpriseServer.Code hands the text of item arrays to the data provider (access
    /// items, tags), and the licence manager reads and writes licence files with it.
    /// </summary>
    public static class XmlHelper
    {
        public static string Serialize<T>(T value)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, value);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Text that is not XML of a T makes this throw.
        /// </summary>
        public static T Deserialize<T>(string xml)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
