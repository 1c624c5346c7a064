/*
 * Plain data holder pairing an exceeded flag with a message text.
 */
namespace TalleRex.EnterpriseServer.Code.MailServers
{
    public class QuotaLimit
    {
        public bool IsExceeded { get; set; }
        public string Message { get; set; }
    }
}
