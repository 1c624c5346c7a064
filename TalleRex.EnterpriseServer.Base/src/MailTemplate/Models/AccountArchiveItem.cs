/*
 * Holds one archive entry's path, name and size for use in mail templates, all three kept as
 * preformatted strings.
 */
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class AccountArchiveItem
    {
        public string ArchivePath { get; set; }
        public string Name { get; set; }
        public string Size { get; set; }
    }
}
#pragma warning restore 1591
