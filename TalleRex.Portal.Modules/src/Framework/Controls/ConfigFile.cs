using System.IO;
using System.Xml.Serialization;
using TalleRex.Providers.Virtualization;

namespace TalleRex.Portal
{
    /// <summary>
    /// The VPS policy's library setting (OsTemplates, DvdLibrary) between its stored XML and its items, in the form
    /// the enterprise server reads it back (VirtualizationServerController.GetPolicyLibrary: an XmlSerializer of
    /// LibraryItem[]).
    /// </summary>
    public class ConfigFile
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(LibraryItem[]));

        public ConfigFile(string xml)
        {
            LibraryItems = new LibraryItem[0];
            if (string.IsNullOrWhiteSpace(xml)) return;
            using (var reader = new StringReader(xml))
                LibraryItems = (LibraryItem[])Serializer.Deserialize(reader);
        }

        public ConfigFile(LibraryItem[] items)
        {
            LibraryItems = items;
        }

        public LibraryItem[] LibraryItems { get; private set; }

        public string Xml
        {
            get
            {
                using (var writer = new StringWriter())
                {
                    Serializer.Serialize(writer, LibraryItems);
                    return writer.ToString();
                }
            }
        }
    }
}
