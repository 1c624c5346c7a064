// Stand-in for Aspose.Email (not to be used in this build). Only the members that the Microsoft 365
// provider's PST export (TalleRex.Providers.MicrosoftOnline) and TalleRex.EnterpriseServer.Code's mailbox export (FtsToMapi) call. The PST and MAPI formats are
// that library's engine and are not rebuilt: every call that would read or write one throws
// NotSupportedException; a message is only held in memory as the property bags its caller fills.
using System;
using System.IO;
using Aspose.Email.Mapi;

namespace Aspose.Email
{
    public class License
    {
        /// <summary>Refuses: there is no Aspose.Email here for a licence to apply to.</summary>
        public void SetLicense(Stream licenseStream)
        {
            throw StandIn.Refuse("License.SetLicense");
        }
    }

    internal static class StandIn
    {
        internal static NotSupportedException Refuse(string member)
        {
            return new NotSupportedException(member + ": Outlook PST/MAPI files need Aspose.Email, which this build does not include.");
        }
    }
}

namespace Aspose.Email.Mapi
{
    public interface IMapiMessageItem
    {
    }

    public class MapiMessage : MapiMessageItemBase, IMapiMessageItem, IDisposable
    {
        public MapiMessage()
        {
            Recipients = new MapiRecipientCollection();
            Attachments = new MapiAttachmentCollection();
        }

        public MapiRecipientCollection Recipients { get; private set; }

        public MapiAttachmentCollection Attachments { get; private set; }

        public static MapiMessage FromStream(Stream stream)
        {
            throw StandIn.Refuse("MapiMessage.FromStream");
        }

        /// <summary>Refuses: reading the Outlook message file format is the library's engine.</summary>
        public static MapiMessage Load(Stream stream)
        {
            throw StandIn.Refuse("MapiMessage.Load");
        }

        public DateTime DeliveryTime { get; set; }

        /// <summary>Refuses: converting a MIME message to the Outlook message format is the library's engine.</summary>
        public static MapiMessage FromMailMessage(Aspose.Email.MailMessage message, MapiConversionOptions options)
        {
            throw StandIn.Refuse("MapiMessage.FromMailMessage");
        }

        /// <summary>Refuses: reading the item a message holds (appointment, task, contact) is the library's engine.</summary>
        public IMapiMessageItem ToMapiMessageItem()
        {
            throw StandIn.Refuse("MapiMessage.ToMapiMessageItem");
        }

        public DateTime ClientSubmitTime { get; set; }

        /// <summary>Refuses: writing the Outlook message file format is the library's engine.</summary>
        public void Save(Stream stream)
        {
            throw StandIn.Refuse("MapiMessage.Save");
        }

        public void Dispose()
        {
        }
    }

    // The in-memory message model that TalleRex.EnterpriseServer.Code's FtsToMapi fills: property bags keyed by property tag
    // (id in the high 16 bits, type in the low 16), recipients and attachments as lists.
    public enum MapiRecipientType
    {
        MAPI_TO = 1 // PidTagRecipientType: a To recipient (MAPI_TO)
    }

    public enum MapiPropertyType
    {
    }

    public class MapiProperty
    {
        public MapiProperty(long tag, byte[] data)
        {
            Tag = tag;
            Data = data;
        }

        public MapiProperty(long tag, System.Collections.Generic.IList<object> values)
        {
            Tag = tag;
            Values = values;
        }

        public long Tag { get; private set; }

        public byte[] Data { get; private set; }

        public System.Collections.Generic.IList<object> Values { get; private set; }
    }

    public class MapiPropertyCollection : System.Collections.Generic.Dictionary<long, MapiProperty>
    {
    }

    public class MapiPropertyContainer
    {
        private readonly MapiPropertyCollection _properties = new MapiPropertyCollection();

        public MapiPropertyCollection Properties
        {
            get { return _properties; }
        }

        public void SetProperty(MapiProperty property)
        {
            _properties[property.Tag] = property;
        }
    }

    public class MapiMessageItemBase : MapiPropertyContainer
    {
        private readonly MapiNamedPropertyMappingStorage _namedPropertyMapping = new MapiNamedPropertyMappingStorage();

        public MapiNamedPropertyMappingStorage NamedPropertyMapping
        {
            get { return _namedPropertyMapping; }
        }
    }

    /// <summary>
    /// The named properties of one message: each gets a tag from the named range (ids from 0x8000 up)
    /// and is recorded with its property set and name or dispid.
    /// </summary>
    public class MapiNamedPropertyMappingStorage
    {
        private int _nextId = 0x8000;
        private readonly System.Collections.Generic.Dictionary<long, Tuple<Guid, string, long?>> _mappings =
            new System.Collections.Generic.Dictionary<long, Tuple<Guid, string, long?>>();

        public long GetNextAvailablePropertyId(MapiPropertyType type)
        {
            if (_nextId > 0xFFFE)
            {
                throw new InvalidOperationException("No named property id is left in this message.");
            }
            return ((long)_nextId++ << 16) | (ushort)type;
        }

        public void AddNamedPropertyMapping(MapiProperty property, string name, Guid propertySet)
        {
            _mappings[property.Tag] = Tuple.Create(propertySet, name, (long?)null);
        }

        public void AddNamedPropertyMapping(MapiProperty property, long dispid, Guid propertySet)
        {
            _mappings[property.Tag] = Tuple.Create(propertySet, (string)null, (long?)dispid);
        }
    }

    public class MapiRecipient : MapiPropertyContainer
    {
        public MapiRecipientTrackStatus RecipientTrackStatus { get; set; }
    }

    public class MapiRecipientCollection : System.Collections.Generic.List<MapiRecipient>
    {
        /// <summary>An internet (SMTP) recipient.</summary>
        public void Add(string emailAddress, string displayName, MapiRecipientType recipientType)
        {
            Add(emailAddress, displayName, "SMTP", recipientType);
        }

        public void Add(string emailAddress, string displayName, string addressType, MapiRecipientType recipientType)
        {
            var recipient = new MapiRecipient();
            recipient.SetProperty(new MapiProperty(0x3003001FL, System.Text.Encoding.Unicode.GetBytes(emailAddress ?? string.Empty)));
            recipient.SetProperty(new MapiProperty(0x3001001FL, System.Text.Encoding.Unicode.GetBytes(displayName ?? string.Empty)));
            recipient.SetProperty(new MapiProperty(0x3002001FL, System.Text.Encoding.Unicode.GetBytes(addressType ?? string.Empty)));
            recipient.SetProperty(new MapiProperty(0x0C150003L, BitConverter.GetBytes((int)recipientType)));
            Add(recipient);
        }
    }

    public class MapiAttachment : MapiPropertyContainer
    {
        public MapiMessage EmbeddedMessage { get; set; }
    }

    public class MapiAttachmentCollection : System.Collections.Generic.List<MapiAttachment>
    {
        public void Add(string name, byte[] data)
        {
            var attachment = new MapiAttachment();
            attachment.SetProperty(new MapiProperty(0x3707001FL, System.Text.Encoding.Unicode.GetBytes(name ?? string.Empty)));
            attachment.SetProperty(new MapiProperty(0x37010102L, data ?? new byte[0]));
            Add(attachment);
        }

        public void Add(string name, MapiMessage message)
        {
            var attachment = new MapiAttachment { EmbeddedMessage = message };
            attachment.SetProperty(new MapiProperty(0x3707001FL, System.Text.Encoding.Unicode.GetBytes(name ?? string.Empty)));
            Add(attachment);
        }
    }

    public class MapiContact : IMapiMessageItem, IDisposable
    {
        public static MapiContact FromVCard(Stream stream)
        {
            throw StandIn.Refuse("MapiContact.FromVCard");
        }

        // The contact's fields as TalleRex.EnterpriseServer.Code's Graph archive fills them (MailboxArchiveServiceGraph.Contacts).
        public MapiContactPhysicalAddressPropertySet PhysicalAddresses { get; } = new MapiContactPhysicalAddressPropertySet();

        public MapiContactProfessionalPropertySet ProfessionalInfo { get; } = new MapiContactProfessionalPropertySet();

        public MapiContactTelephonePropertySet Telephones { get; } = new MapiContactTelephonePropertySet();

        public MapiContactNamePropertySet NameInfo { get; } = new MapiContactNamePropertySet();

        public MapiContactElectronicAddressPropertySet ElectronicAddresses { get; } = new MapiContactElectronicAddressPropertySet();

        public MapiContactPersonalInfoPropertySet PersonalInfo { get; } = new MapiContactPersonalInfoPropertySet();

        /// <summary>Refuses: writing the Outlook message file format is the library's engine.</summary>
        public void Save(Stream stream, ContactSaveFormat format)
        {
            throw StandIn.Refuse("MapiContact.Save");
        }

        public void Dispose()
        {
        }
    }
}

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion
    {
        Ansi,
        Unicode
    }

    public class PersonalStorage : IDisposable
    {
        private PersonalStorage()
        {
        }

        public static PersonalStorage FromFile(string path)
        {
            return FromFile(path, true);
        }

        public static PersonalStorage FromFile(string path, bool writable)
        {
            throw StandIn.Refuse("PersonalStorage.FromFile");
        }

        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            throw StandIn.Refuse("PersonalStorage.Create");
        }

        public FolderInfo RootFolder
        {
            get { throw StandIn.Refuse("PersonalStorage.RootFolder"); }
        }

        public FolderInfo GetFolderById(string entryId)
        {
            throw StandIn.Refuse("PersonalStorage.GetFolderById");
        }

        public void Dispose()
        {
        }
    }

    public class FolderInfo
    {
        private FolderInfo()
        {
        }

        public string DisplayName
        {
            get { throw StandIn.Refuse("FolderInfo.DisplayName"); }
        }

        public string EntryIdString
        {
            get { throw StandIn.Refuse("FolderInfo.EntryIdString"); }
        }

        public FolderInfo GetSubFolder(string name)
        {
            throw StandIn.Refuse("FolderInfo.GetSubFolder");
        }

        public FolderInfoCollection GetSubFolders()
        {
            throw StandIn.Refuse("FolderInfo.GetSubFolders");
        }

        public FolderInfo AddSubFolder(string name)
        {
            throw StandIn.Refuse("FolderInfo.AddSubFolder");
        }

        public FolderInfo AddSubFolder(string name, string containerClass)
        {
            throw StandIn.Refuse("FolderInfo.AddSubFolder");
        }

        public void ChangeContainerClass(string containerClass)
        {
            throw StandIn.Refuse("FolderInfo.ChangeContainerClass");
        }

        public string AddMessage(MapiMessage message)
        {
            throw StandIn.Refuse("FolderInfo.AddMessage");
        }

        public string AddMapiMessageItem(IMapiMessageItem item)
        {
            throw StandIn.Refuse("FolderInfo.AddMapiMessageItem");
        }
    }

    public class FolderInfoCollection : System.Collections.Generic.List<FolderInfo>
    {
    }
}
