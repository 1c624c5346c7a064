using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of WindowsAutopilotTemplateLocaleList (the columns EsMapper copies to and from WindowsAutopilotTemplateLocaleListItem).
    /// </summary>
    public partial class WindowsAutopilotTemplateLocaleListEntity
    {
        public string Locale { get; set; }
        public string Name { get; set; }
        public DateTime? CheckedFilesystemTimestamp { get; set; }
        public DateTime? CheckedDbTimestamp { get; set; }
    }
}
