using System;
using TalleRex.Providers.Base.Intune.Base;
using TalleRex.Providers.Base.Intune.Configs;

namespace TalleRex.EnterpriseServer.Base.Intune
{
    /// <summary>
    /// Managed app definition; OrgItemId is nullable, and Config holds settings specific to the OS.
    /// </summary>
    public class IntuneApp
    {
        /// <summary>
        /// Gets the application identifier.
        /// </summary>
        /// <value>
        /// The application identifier.
        /// </value>
        public int Id { get; set; }

        /// <summary>
        /// App name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the organization item identifier.
        /// </summary>
        /// <value>
        /// The organization item identifier.
        /// </value>
        public int? OrgItemId { get; set; }

        /// <summary>
        /// OS type.
        /// </summary>
        public IntuneAppOs Os { get; set; }

        /// <summary>
        /// App type.
        /// </summary>
        public IntuneAppType Type { get; set; }

        /// <summary>
        /// App description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// App publisher value.
        /// </summary>
        public string Publisher { get; set; }

        /// <summary>
        /// True if the app used prominently in the Company Portal app as a featured app.
        /// </summary>
        public bool IsFeatured { get; set; }

        /// <summary>
        /// The more information Url.
        /// </summary>
        public string InformationUrl { get; set; }

        /// <summary>
        /// The privacy statement Url.
        /// </summary>
        public string PrivacyInformationUrl { get; set; }

        /// <summary>
        /// The mobile app's developer information.
        /// </summary>
        public string Developer { get; set; }

        /// <summary>
        /// The mobile app's owner information.
        /// </summary>
        public string Owner { get; set; }

        /// <summary>
        /// Notes for the mobile app.
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// Application install logo.
        /// </summary>
        public string LogoUrl { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is deleted.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is deleted; otherwise, <c>false</c>.
        /// </value>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Last updated.
        /// </summary>
        public DateTimeOffset LastUpdated { get; set; }

        /// <summary>
        /// Gets the OS specify configuration.
        /// </summary>
        /// <value>
        /// The configuration.
        /// </value>
        public IIntuneAppConfig Config { get; set; }
    }
}
