/*
 * Thrown when a company has no default contact; it keeps the company identifier for callers.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Exceptions
{
    public class NoDefaultContactException : Exception
    {
        /// <summary>
        /// The same identifier that is embedded in the message.
        /// </summary>
        public string CompanyIdentifier { get; }

        public NoDefaultContactException(string companyIdentifier)
            : base($"ConnectWise company {companyIdentifier} has no default contact")
        {
            CompanyIdentifier = companyIdentifier;
        }
    }
}
