/*
 * Declares one lookup that returns Nager.PublicSuffix DomainInfo for a domain name.
 */
using Nager.PublicSuffix;

namespace TalleRex.EnterpriseServer.Code.Common
{
	public interface IDomainPartsHelper
	{
		DomainInfo GetDomainInfo(string domainName);
	}
}
