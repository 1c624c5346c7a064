/*
 * Models an installable package as a WPI product extended with install options, an installer kind
 * and the feeds it requires, plus the result type returned from package installs. A package can be
 * built empty, copied from an existing product, or created implicitly from a string id. The result
 * wraps shell outputs or earlier results and converts implicitly to its Success flag.
 */
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.WebsiteBrowsing.WPI;
using TalleRex.Core.Common.WPIEntries;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace TalleRex.Core
{
    [System.Serializable()]
    [DataContract]
    [KnownType(typeof(InstallOptions))]
    [KnownType(typeof(UrlFeed))]
    [KnownType(typeof(FeedKey))]
    public class InstallerPackage : WPIProduct
    {
        public InstallerPackage()
        {
            // The id comes from the runtime type name with the suffixes stripped; for this class,
            // "InstallerPackage" contains no "InstallPackage", so only "Package" is removed,
            // giving "Installer".
            base.ProductId = GetType().Name.Replace("InstallPackage", "").Replace("Package", "");
        }

        /// <summary>
        /// Copies only the listed members; ProductId is not among them, and RequiredFeeds starts as
        /// an empty collection.
        /// </summary>
        public InstallerPackage(WPIProduct p)
        {
            Author = p.Author;
            AuthorUri = p.AuthorUri;
            DownloadedLocation = p.DownloadedLocation;
            EulaUrl = p.EulaUrl;
            FileSize = p.FileSize;
            Installer = p.Installer;
            IsInstalled = p.IsInstalled;
            IsUpgrade = p.IsUpgrade;
            Link = p.Link;
            Logo = p.Logo;
            LongDescription = p.LongDescription;
            Published = p.Published;
            Summary = p.Summary;
            Title = p.Title;
            Version = p.Version;
        }

        [DataMember]
        public virtual InstallOptions Options { get; set; }

        [DataMember]
        public Installers Installer { get; set; }

        [DataMember]
        public virtual ICollection<InstallerFeed> RequiredFeeds { get; set; } = new Collection<InstallerFeed>();

        public virtual string NativeId
        {
            get
            {
                return ProductId;
            }
        }

        /// <summary>
        /// The object initializer runs after the parameterless constructor, so the given id
        /// overwrites the type-derived one.
        /// </summary>
        public static implicit operator InstallerPackage(string id)
        {
            return new InstallerPackage { ProductId = id };
        }
    }

    [System.Serializable()]
    [AutoDataContract]
    public class PackageInstallerResult : ExecuteResult
    {
        public PackageInstallerResult()
        {
        }

        public PackageInstallerResult(IShellOutput res)
          : base(res)
        {
        }

        public PackageInstallerResult(IEnumerable<IShellOutput> set)
          : base(set)
        {
        }

        /// <summary>
        /// Each nested result is passed to the base as an ExecuteResult.
        /// </summary>
        public PackageInstallerResult(IEnumerable<PackageInstallerResult> set)
          : base(set.OfType<ExecuteResult>())
        {
        }

        [DataMember]
        public InstallerPackage[] FailedPackages { get; set; }

        /// <summary>
        /// Lets a result be tested directly in a condition.
        /// </summary>
        public static implicit operator bool(PackageInstallerResult res)
        {
            return res.Success;
        }
    }
}
