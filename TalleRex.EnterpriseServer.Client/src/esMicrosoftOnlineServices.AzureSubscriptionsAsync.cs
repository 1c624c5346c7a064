/*
 * Asynchronous client calls to remote Microsoft Online Services operations. Each method packs its
 * arguments into an object array in parameter order, awaits InvokeTaskAsync with the operation
 * name, and casts the first returned element to its result type.
 */
using System;
using System.Threading.Tasks;
using System.Web.Services;
using System.Web.Services.Protocols;
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Providers.Common;
using TalleRex.Providers.MicrosoftOnlineServices;

namespace TalleRex.EnterpriseServer {
  public partial class esMicrosoftOnlineServices : ServiceProxy, IesMicrosoftOnlineServicesContract {
    public async Task<bool> O365UserHasMailboxAsync(int itemId, string userPrincipalName) {
      var results = await InvokeTaskAsync("O365UserHasMailbox", new object[] { itemId, userPrincipalName });
      // Unboxing to bool throws if the first result is null, unlike the reference-type casts
      // below, which pass null through.
      return (bool)results[0];
    }

    public async Task<MosSubscription[]> GetExistingAzureSubscriptionsAsync(int itemId) {
      var results = await InvokeTaskAsync("GetExistingAzureSubscriptions", new object[] { itemId });
      return (MosSubscription[])results[0];
    }

    public async Task<ResultObject> AddOrAttachAzureSubscriptionAsync(int itemId, string azureOfferId, int userId, string subscriptionId) {
      // The array is passed by position, so its order must match the remote operation's parameter
      // order.
      var results = await InvokeTaskAsync("AddOrAttachAzureSubscription", new object[] { itemId, azureOfferId, userId, subscriptionId });
      return (ResultObject)results[0];
    }

    public async Task<ResultObject> SuspendAzureSubscriptionAsync(int itemId) {
      var results = await InvokeTaskAsync("SuspendAzureSubscription", new object[] { itemId });
      return (ResultObject)results[0];
    }
  }
}
