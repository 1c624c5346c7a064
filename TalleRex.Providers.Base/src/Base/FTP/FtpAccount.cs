/*
 * Describes one FTP account as a service provider item: read and write flags, home folder,
 * password, enabled and locked state, plus a virtual path derived from the inherited Name. Only
 * CanRead, CanWrite, Folder, Password and IsStorageSpace carry Persistent, and Password is also
 * marked SecretField.
 */
using TalleRex.Providers.Base.Common;
using System;
using System.Xml.Serialization;

namespace TalleRex.Providers.Base.FTP
{
    [Serializable]
    public class FtpAccount : TalleRex.Providers.Base.Common.ServiceProviderItem
    {
        private bool canRead;
        private bool canWrite;
        private bool enabled;
        private string folder;
        private string password;
        private bool locked;

        [Persistent]
        public bool CanRead
        {
            get { return this.canRead; }
            set { this.canRead = value; }
        }

        [Persistent]
        public bool CanWrite
        {
            get { return this.canWrite; }
            set { this.canWrite = value; }
        }

        [Persistent]
        public string Folder
        {
            get { return this.folder; }
            set { this.folder = value; }
        }

        [Persistent]
        [SecretField]
        public string Password
        {
            get { return this.password; }
            set { this.password = value; }
        }

        public bool UseExistingPassword { get; set; }

        /// <summary>
        /// XmlIgnore keeps this computed value out of XML serialization; it puts a slash before
        /// Name, so Name "site1" gives "/site1" and a null Name gives "/".
        /// </summary>
        [XmlIgnore]
        public string VirtualPath
        {
            get
            {
                return String.Format("/{0}", Name);
            }
        }

        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        public bool Locked
        {
            get { return this.locked; }
            set { this.locked = value; }
        }

        [Persistent]
        public bool IsStorageSpace { get; set; }
    }
}
