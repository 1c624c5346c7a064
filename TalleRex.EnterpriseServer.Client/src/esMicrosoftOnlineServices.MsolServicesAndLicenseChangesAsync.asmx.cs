/*
 * Exposes awaitable client calls for remote operations on subscriptions, user licences, service
 * plans, stored service properties and online user plans. Every method follows one pattern. It
 * packs its parameters into an object array in declaration order and passes that array, with an
 * operation name string, to the inherited InvokeTaskAsync. It then awaits the call and casts the
 * first element of the returned array to its own return type. No method keeps state or needs
 * another to be called first.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Threading.Tasks;
using System.ServiceModel;
using System.CodeDom.Compiler;

using TalleRex.Core.Web;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.Providers.MicrosoftOnlineServices.ExchangeOnline;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;

namespace TalleRex.EnterpriseServer
{
    public partial class esMicrosoftOnlineServices : ServiceProxy, IesMicrosoftOnlineServicesContract {
        
        /// <summary>
        /// results[0] is unboxed to bool, so a null in that slot throws NullReferenceException
        /// instead of yielding false; the int and other bool methods below behave the same way.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> SubscriptionIsAzurePlanAsync(int itemId, string subscriptionId) {
            // The array is positional, so the operation name and the order of itemId and
            // subscriptionId must match the remote operation; swapping them sends each value in
            // the other's place.
            object[] results = await this.InvokeTaskAsync("SubscriptionIsAzurePlan", new object[] { itemId, subscriptionId });
            return ((bool)(results[0]));
        }

        public async System.Threading.Tasks.Task<string> GetAzurePlanSubscriptionAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync("GetAzurePlanSubscription", new object[] { itemId });
            return ((string)(results[0]));
        }

        /// <summary>
        /// Parameterless operations send an empty object array; a null first result stays null,
        /// because casting to byte[] is a reference conversion.
        /// </summary>
        public async System.Threading.Tasks.Task<byte[]> GetDemoPdfDocumentAsync() {
            object[] results = await this.InvokeTaskAsync("GetDemoPdfDocument", new object[0]);
            return ((byte[])(results[0]));
        }

        public async System.Threading.Tasks.Task<bool> CheckAdminCredentialsAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync("CheckAdminCredentials", new object[] { itemId });
            return ((bool)(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> CleanUpO365LocalOnlyAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync("CleanUpO365LocalOnly", new object[] { itemId });
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        /// <summary>
        /// Returns one result object per entry the remote side reports, typed as an array; a null
        /// result passes through uncast.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ChangeO365LicenseResultObject[]> ChangeO365UsersLicensesAsync(string[] actionsData, UserInfo selectedUser) {
            object[] results = await this.InvokeTaskAsync("ChangeO365UsersLicenses", new object[] { actionsData, selectedUser });
            return ((TalleRex.Providers.Common.ChangeO365LicenseResultObject[])(results[0]));
        }

        /// <summary>
        /// Unlike ChangeO365UsersLicensesAsync, this also sends itemId and returns a single int
        /// rather than per-action result objects.
        /// </summary>
        public async System.Threading.Tasks.Task<int> RunChangeO365LicensesTaskAsync(int itemId, string[] actionsData, UserInfo selectedUser) {
            object[] results = await this.InvokeTaskAsync("RunChangeO365LicensesTask", new object[] { itemId, actionsData, selectedUser });
            return ((int)(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ChangeO365LicenseResultObject[]> ChangeO365UsersServicePlansAsync(string[] actionsData) {
            object[] results = await this.InvokeTaskAsync("ChangeO365UsersServicePlans", new object[] { actionsData });
            return ((TalleRex.Providers.Common.ChangeO365LicenseResultObject[])(results[0]));
        }

        public async System.Threading.Tasks.Task<bool> IsExistsMsolServicesPropertiesAsync() {
            object[] results = await this.InvokeTaskAsync("IsExistsMsolServicesProperties", new object[0]);
            return ((bool)(results[0]));
        }

        public async System.Threading.Tasks.Task<bool> IsExistsMsolServicePropertiesAsync(int serviceId) {
            object[] results = await this.InvokeTaskAsync("IsExistsMsolServiceProperties", new object[] { serviceId });
            return ((bool)(results[0]));
        }

        /// <summary>
        /// The result array is discarded, so the caller sees only completion or a thrown exception.
        /// </summary>
        public async System.Threading.Tasks.Task DeleteMsolServicesPropertiesAsync() {
            await this.InvokeTaskAsync("DeleteMsolServicesProperties", new object[0]);
        }

        public async System.Threading.Tasks.Task<ServiceInfo[]> GetAllMsolServicesAsync(int userId) {
            object[] results = await this.InvokeTaskAsync("GetAllMsolServices", new object[] { userId });
            return ((ServiceInfo[])(results[0]));
        }

        /// <summary>
        /// planItemId is Nullable&lt;int&gt;: a null value boxes to a null array element, while a
        /// set value boxes as a plain int, so the remote side receives either null or the number.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.BoolResult> SetSkypeOnlineUserPlanAsync(int itemId, Nullable<int> planItemId, int accountId, int planId) {
            object[] results = await this.InvokeTaskAsync("SetSkypeOnlineUserPlan", new object[] { itemId, planItemId, accountId, planId });
            return ((TalleRex.Providers.Common.BoolResult)(results[0]));
        }

        /// <summary>
        /// The plan object is sent as the third positional element, after itemId and accountId.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.BoolResult> CreateSkypeOnlineUserPlanAsync(int itemId, int accountId, SkypeOnlineUserPlan plan) {
            object[] results = await this.InvokeTaskAsync("CreateSkypeOnlineUserPlan", new object[] { itemId, accountId, plan });
            return ((TalleRex.Providers.Common.BoolResult)(results[0]));
        }
    }
}
