/*
 * Declares one domain lookup returning a WhoisApiClientMainRecord; error logging defaults on and
 * forced lookup off.
 */
using TalleRex.EnterpriseServer.Base.WhoisApi;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.WhoisApi
{
	public interface IWhoisApiClient
	{
		WhoisApiClientMainRecord LookupDomain(string domainName, bool logWhoisApiErrors = true, bool useForcedLookup = false);
	}
}
