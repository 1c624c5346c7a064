/*
 * Reports the counters from one ticket sync run, all of which default to zero. The constructor
 * creates an empty User, so the "user" statement is not null after construction. The
 * customer-level subclass adds an organization name and inherits every counter, since reflection
 * over public properties includes inherited ones.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class ServiceDeskConnectWiseSyncTaskLetter: StatementModel
    {
        public ServiceDeskConnectWiseSyncTaskLetter()
        {
            User = new UserInfo();
        }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public int NumberOfTicketsCreatedAtConnectWise { get; set; }

        public int NumberOfTicketsUpdatedAtConnectWise { get; set; }

        public int NumberOfRequestsUpdatedAtServiceDesk { get; set; }

        public int NumberOfItemsFailedToSync { get; set; }

        public int NumberOfTicketsOpenInConnectWise { get; set; }

        public int NumberOfTicketsClosedInConnectWiseOpenInServiceDesk { get; set; }
    }

    public class ServiceDeskConnectWiseSyncTaskLetterCustomerLevel : ServiceDeskConnectWiseSyncTaskLetter
    {
        public string OrganizationName { get; set; }
    }
}
