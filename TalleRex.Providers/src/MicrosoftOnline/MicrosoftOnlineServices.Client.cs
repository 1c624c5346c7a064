/*
 * Sends two named operations, an account lookup and a distribution-group mail-flow change, through
 * the inherited InvokeTaskAsync, passing the arguments as an object array.
 */
namespace TalleRex.Providers.MicrosoftOnline
{
    using System;
    using System.Threading.Tasks;
    using TalleRex.Core.Web;

    using TalleRex.Providers.Base;
    using TalleRex.Providers.ExchangeOnlineServices;
    using TalleRex.Providers.ExchangeOnlineServices.DistributionGroups;

    public partial class MicrosoftOnlineServices : HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract
    {
        public virtual async Task<ExchangeOnlineAccount> GetAccountAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] results = await this.InvokeTaskAsync("GetAccount", new object[] { credentials, identity });
            // Only the first result element is used; the cast throws InvalidCastException if it
            // holds another type.
            return (ExchangeOnlineAccount)results[0];
        }

        public virtual async Task SetDistributionGroupMailFlowAsync(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineDistributionGroupMailFlow mailFlow)
        {
            // Any returned values are discarded; awaiting passes on only completion or an
            // exception.
            await this.InvokeTaskAsync("SetDistributionGroupMailFlow", new object[] { credentials, identity, mailFlow });
        }
    }
}
