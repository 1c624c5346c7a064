/*
 * Holds the outcome of a mail quota check: a flag for whether the limit is exceeded and a message,
 * with no validation.
 */
namespace TalleRex.EnterpriseServer.Code.MailServers
{
    public class QuotaLimit
    {
        private bool isExceeded;
        private string message;

        public bool IsExceeded
        {
            get { return isExceeded; }
            set { isExceeded = value; }
        }
        public string Message
        {
            get { return message; }
            set { message = value; }
        }
    }
}
