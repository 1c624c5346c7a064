/*
 * One member row of a distribution list sheet, filled from the member's account and, when its
 * mailbox user is found, from user settings.
 */
namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers
{
    public class DistributionListItem
    {
        public string RecipientType { get; set; }
        public string DisplayName { get; set; }
        public string AccountName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PrimaryEmailAddress { get; set; }
        public string ServiceLevel { get; set; }
        public bool IsVip { get; set; }
    }
}
