/*
 * Holds the organization fields a change can set (company, department, title and manager), with no
 * direct reports or candidates.
 */
namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class ExchangeOnlineMailboxOrganizationUpdate
    {
        public string Company { get; set; }

        public string Department { get; set; }

        public string Title { get; set; }

        public string Manager { get; set; }
    }
}
