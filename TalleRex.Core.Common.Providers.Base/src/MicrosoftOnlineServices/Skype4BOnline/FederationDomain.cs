/*
 * Pairs a federated domain name with its DomainStatus and formats both for display.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Skype4BOnline
{
    public class FederationDomain
    {
        public string Domain { get; set; }

        public DomainStatus Status { get; set; }

        /// <summary>
        /// Yields text such as Domain='example.com'; Status= followed by the enum member name.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Domain='{0}'; Status={1}", Domain, Status);
        }
    }
}
