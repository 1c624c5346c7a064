/*
 * Gives one application's name and update date, both as display text.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class DeviceAppUpdateInfo
    {
        public string Name { get; set; }
        public string UpdateDate { get; set; }
    }
}
