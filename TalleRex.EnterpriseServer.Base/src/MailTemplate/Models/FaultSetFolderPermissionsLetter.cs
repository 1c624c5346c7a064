/*
 * Mail model for a failed folder-permissions change: the folder under the template name 'Folder',
 * and a result text.
 */
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class FaultSetFolderPermissionsLetter : StatementModel
    {
        [Statement(PropertyName = "Folder")]
        public string Folder { get; set; }

        public string Result { get; set; }
    }
}
#pragma warning restore 1591
