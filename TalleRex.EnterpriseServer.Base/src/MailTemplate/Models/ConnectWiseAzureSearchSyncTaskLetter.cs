/*
 * Reports one search sync run: a success flag, status text, the count of items synced, and the
 * date range as strings.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class ConnectWiseAzureSearchSyncTaskLetter : StatementModel
    {
        public bool Success { get; set; }
        public string Status { get; set; } 
        public int NumberOfSuccessSync { get; set; }
        public string FromDate { get; set; }
        public string ToDate { get; set; }
    }
}
