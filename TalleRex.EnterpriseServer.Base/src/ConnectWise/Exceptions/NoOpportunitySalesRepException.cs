/*
 * Thrown when a company has no sales rep on its team and no default sales rep identity; the
 * company identifier is kept.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Exceptions
{
    public class NoOpportunitySalesRepException : Exception
    {
        public string CompanyIdentifier { get; }

        public NoOpportunitySalesRepException(string companyIdentifier)
            : base($"ConnectWise company {companyIdentifier} has no sales rep in its team and no Sales Rep Default Identity")
        {
            // Lets handlers read the identifier without parsing the message.
            CompanyIdentifier = companyIdentifier;
        }
    }
}
