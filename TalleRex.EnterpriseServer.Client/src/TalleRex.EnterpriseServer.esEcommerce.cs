using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Threading.Tasks;
using System.CodeDom.Compiler;
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.EnterpriseServer.Base.Ecommerce;
namespace TalleRex.EnterpriseServer {
    public partial class esEcommerce : TalleRex.Core.Web.ServiceProxy, IesEcommerceContract {

        [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
        public async System.Threading.Tasks.Task<System.Nullable<int>> GetEcSubscriptionIdByPackageIdAsync(int packageId) {
            object[] results = await InvokeTaskAsync("GetEcSubscriptionIdByPackageId", new object[] {
                        packageId});
            return ((System.Nullable<int>)(results[0]));
        }

        [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
        public async System.Threading.Tasks.Task<string> GetEcSubscriptionCaptionAsync(int userId, int id) {
            object[] results = await InvokeTaskAsync("GetEcSubscriptionCaption", new object[] {
                        userId,
                        id});
            return ((string)(results[0]));
        }

        [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
        public async System.Threading.Tasks.Task<PackageInfo[]> GetPackagesWithoutSubscriptionsAsync(int userId, int planid) {
            object[] results = await InvokeTaskAsync("GetPackagesWithoutSubscriptions", new object[] {
                        userId,
                        planid});
            return ((PackageInfo[])(results[0]));
        }

        [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
        public async System.Threading.Tasks.Task<PackageAddonInfo[]> GetPackageAddonsWithoutSubscriptionsAsync(int packageId, int planId) {
            object[] results = await InvokeTaskAsync("GetPackageAddonsWithoutSubscriptions", new object[] {
                        packageId,
                        planId});
            return ((PackageAddonInfo[])(results[0]));
        }

        [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
        public async System.Threading.Tasks.Task<PackageAddonInfo[]> GetPackageAddonsWithSubscriptionsAsync(int packageId, int planId) {
            object[] results = await InvokeTaskAsync("GetPackageAddonsWithSubscriptions", new object[] {
                        packageId,
                        planId});
            return ((PackageAddonInfo[])(results[0]));
        }

        [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
        public async System.Threading.Tasks.Task DeleteEcSubscriptionAsync(int userId, int id) {
            await InvokeTaskAsync("DeleteEcSubscription", new object[] {
                        userId,
                        id});
        }

        [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
        public async System.Threading.Tasks.Task UpdateEcSubscriptionAsync(TalleRex.EnterpriseServer.Base.Ecommerce.Subscription subscription, System.Nullable<int> quantity) {
            await InvokeTaskAsync("UpdateEcSubscription", new object[] {
                        subscription,
                        quantity});
        }

        [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
        public async System.Threading.Tasks.Task<decimal> GetSubscriptionBalanceAsync(int userId, int id) {
            object[] results = await InvokeTaskAsync("GetSubscriptionBalance", new object[] {
                        userId,
                        id});
            return ((decimal)(results[0]));
        }

        [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
        public async System.Threading.Tasks.Task<decimal> GetSubscriptionRevenueAsync(int userId, int id, bool whole) {
            object[] results = await InvokeTaskAsync("GetSubscriptionRevenue", new object[] {
                        userId,
                        id,
                        whole});
            return ((decimal)(results[0]));
        }

        [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
        public async System.Threading.Tasks.Task<decimal> GetReactivationSurchargeAsync(int userId, int subscriptionId, int priceId, System.DateTime nextBillingAt) {
            object[] results = await InvokeTaskAsync("GetReactivationSurcharge", new object[] {
                        userId,
                        subscriptionId,
                        priceId,
                        nextBillingAt});
            return ((decimal)(results[0]));
        }

        [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
        public async System.Threading.Tasks.Task<decimal> GetSubscriptionSurchargeAsync(TalleRex.EnterpriseServer.Base.Ecommerce.Subscription subscription, System.Nullable<int> quantity) {
            object[] results = await InvokeTaskAsync("GetSubscriptionSurcharge", new object[] {
                        subscription,
                        quantity});
            return ((decimal)(results[0]));
        }

        [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
        public async System.Threading.Tasks.Task CancelEcSubscriptionAsync(int userId, int id, bool atEndOfPeriod, bool immediatly) {
            await InvokeTaskAsync("CancelEcSubscription", new object[] {
                        userId,
                        id,
                        atEndOfPeriod,
                        immediatly});
        }

        [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
        public async System.Threading.Tasks.Task ReactivateEcSubscriptionAsync(int userId, int id, int priceId, int paymentProfileId, System.Nullable<int> quantity, System.DateTime nextBillingAt) {
            await InvokeTaskAsync("ReactivateEcSubscription", new object[] {
                        userId,
                        id,
                        priceId,
                        paymentProfileId,
                        quantity,
                        nextBillingAt});
        }

        [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
        public async System.Threading.Tasks.Task ChargeSubscriptionAsync(int userId, int id, System.Nullable<int> paymentProfileId, decimal amount, string comment) {
            await InvokeTaskAsync("ChargeSubscription", new object[] {
                        userId,
                        id,
                        paymentProfileId,
                        amount,
                        comment});
        }
    }
}
