// Stand-in for Aspose.Email (not to be used in this build). Only the members that the Microsoft 365
// provider's PST export (019) calls. The PST and MAPI formats are that library's engine and are not
// rebuilt: every call that would read or write one throws NotSupportedException.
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

    public class MapiMessage : IMapiMessageItem
    {
        public static MapiMessage FromStream(Stream stream)
        {
            throw StandIn.Refuse("MapiMessage.FromStream");
        }
    }

    public class MapiContact : IMapiMessageItem
    {
        public static MapiContact FromVCard(Stream stream)
        {
            throw StandIn.Refuse("MapiContact.FromVCard");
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
