/*
 * Carries the parent package id and the notification address given to a shared contacts sync task.
 */
namespace TalleRex.EnterpriseServer.Code.Google.Models
{
    public class GoogleDomainSharedContactsSyncTaskInputDataModel
    {
        public int ParentPackageId { get; set; }
        public string EmailToNotify { get; set; }
    }
}
