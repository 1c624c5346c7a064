using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of IntuneApps: an app of the Intune catalogue (OrgItemId set for an organization's own app);
    /// Os and Type hold the IntuneAppOs and IntuneAppType numbers, Config the app's settings.
    /// </summary>
    public partial class IntuneAppsEntity
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public int? OrgItemId { get; set; }
        public int Os { get; set; }
        public int Type { get; set; }
        public string Description { get; set; }
        public string Publisher { get; set; }
        public string Config { get; set; }
        public bool? IsFeatured { get; set; }
        public string InformationUrl { get; set; }
        public string PrivacyInformationUrl { get; set; }
        public string Developer { get; set; }
        public string Owner { get; set; }
        public string Notes { get; set; }
        public bool IsDeleted { get; set; }
        public DateTimeOffset LastUpdated { get; set; }
        public string LogoUrl { get; set; }
    }
}
