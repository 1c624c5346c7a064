/*
 * Data for an antivirus mail template, in which the attributes decide which properties the
 * template sees and under what names.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class AntiVirusLetter : StatementModel
    {
        [IgnoreStatement]
        public int UserId { get; set; }
        
        [Statement(PropertyName = "user")]
        public UserInfoInternal User { get; set; }
        
        /// <summary>
        /// The single site is exposed under the plural name "sites".
        /// </summary>
        [Statement(PropertyName = "sites")]
        public SiteName Site { get; set; }
    }

    public class SiteName
    {
        public string Name { get; set; }
    }
}
