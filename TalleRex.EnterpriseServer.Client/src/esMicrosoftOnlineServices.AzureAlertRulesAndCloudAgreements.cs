/*
 * Forwards Azure monitoring, cloud agreement and guest user requests to a remote service through
 * the InvokeTaskAsync method inherited from ServiceProxy. Each method packs its arguments into an
 * object array, awaits the call under an operation name passed as a string, and for operations
 * with a return value casts the first element of the returned array to the declared type. The
 * methods share no state of their own and none of them calls another, so the shown code requires
 * no call order. Methods declared as plain Task await the call and discard whatever it returns.
 */
namespace TalleRex.EnterpriseServer {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using TalleRex.Core.Web;
    using TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement;
    using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
    using System.Threading.Tasks;
    using TalleRex.EnterpriseServer.Base.Azure;
    

    public partial class esMicrosoftOnlineServices : TalleRex.Core.Web.ServiceProxy, IesMicrosoftOnlineServicesContract {
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate> AddOrUpdateAzureMetricAlertTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string resourceType, string name, string description, string emailAddresses, int severity, string evaluationFrequency, string windowSize, TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricCriteriaEntity[] metricCriterias) {
            // The operation name is a string literal matched to the method name, so renaming the
            // method leaves the invoked operation unchanged. The array is positional and lists the
            // parameters in declaration order, so adding or reordering parameters must keep it in
            // step. The metricCriterias array is passed as a single element, not spread.
            object[]  results = await InvokeTaskAsync("AddOrUpdateAzureMetricAlertTemplate", new object[] {
                        userId,
                        templateId,
                        enable,
                        disablingAlertOnCustomerLevel,
                        resourceType,
                        name,
                        description,
                        emailAddresses,
                        severity,
                        evaluationFrequency,
                        windowSize,
                        metricCriterias});
            // Only the first element of the results is read, and any further elements are ignored.
            // A null element comes back as a null template, and an element of another type throws
            // InvalidCastException.
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task CreateOrUpdateAzureAlertRules(int itemId, string resourceGroup, string locationForNewResourceGroup, int alertTemplateId) {
            // Nothing is returned, so a caller learns of failure only through an exception raised
            // while awaiting.
            await InvokeTaskAsync("CreateOrUpdateAzureAlertRules", new object[] {
                        itemId,
                        resourceGroup,
                        locationForNewResourceGroup,
                        alertTemplateId});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActivityLogOperation[]> GetAzureActivityLogOperations(int userId, string resourceType) {
            // The userId and resourceType values are passed as given, with no checks.
            object[]  results = await InvokeTaskAsync("GetAzureActivityLogOperations", new object[] {
                        userId,
                        resourceType});
            // The result is cast directly to ActivityLogOperation[], so a null result comes back
            // as a null array rather than an empty one.
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActivityLogOperation[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricDefinition[]> GetAzureMetricDefinitions(int userId, int itemId, string resourceType) {
            // The userId, itemId and resourceType values go in that order.
            object[]  results = await InvokeTaskAsync("GetAzureMetricDefinitions", new object[] {
                        userId,
                        itemId,
                        resourceType});
            // As in the other array-returning calls, a null result passes through as null.
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricDefinition[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.SavedSearch[]> GetAzureSavedSearches(int userId) {
            // The single userId argument is still wrapped in an array, because every call in this
            // class passes its arguments as an object array.
            object[]  results = await InvokeTaskAsync("GetAzureSavedSearches", new object[] {
                        userId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.SavedSearch[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate> AddOrUpdateAzureLogAlertActionTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string name, string description, string emailAddresses, string savedSearchQuery, string savedSearchId, string thresholdOperator, int thresholdValue, string customEmailSubject, string severity, int scheduleInterval, int scheduleQueryTimeSpan) {
            // There are fifteen arguments, and they keep the parameter order. In this method
            // severity is a string, while the metric template method passes it as an int.
            object[]  results = await InvokeTaskAsync("AddOrUpdateAzureLogAlertActionTemplate", new object[] {
                        userId,
                        templateId,
                        enable,
                        disablingAlertOnCustomerLevel,
                        name,
                        description,
                        emailAddresses,
                        savedSearchQuery,
                        savedSearchId,
                        thresholdOperator,
                        thresholdValue,
                        customEmailSubject,
                        severity,
                        scheduleInterval,
                        scheduleQueryTimeSpan});
            // The result shares the AlertTemplate type with the metric template method.
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<CloudAgreementAcceptance> GetCloudAgreementAcceptanceForOrganization(int itemId) {
            object[]  results = await InvokeTaskAsync("GetCloudAgreementAcceptanceForOrganization", new object[] {
                        itemId});
            // A null result comes back as a null CloudAgreementAcceptance.
            return ((CloudAgreementAcceptance)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<byte[]> AcceptCloudAgreement(CloudAgreementAcceptance acceptance) {
            // The acceptance object is sent whole as one array element.
            object[]  results = await InvokeTaskAsync("AcceptCloudAgreement", new object[] {
                        acceptance});
            // The cast to byte[] passes a null result through unchanged.
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task ResetCloudAgreementAcceptance(int itemId) {
            // Like the other void calls, this returns once the awaited invoke completes.
            await InvokeTaskAsync("ResetCloudAgreementAcceptance", new object[] {
                        itemId});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<bool> CheckCustomerAgreementsExistanse(int itemId) {
            // Because this unboxes to a value type, a null first element throws
            // NullReferenceException instead of yielding false.
            object[]  results = await InvokeTaskAsync("CheckCustomerAgreementsExistanse", new object[] {
                        itemId});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task SendMSCloudAgreementMessages(int itemId, string webPortalUrl, string email) {
            // The webPortalUrl and email strings are forwarded without checks.
            await InvokeTaskAsync("SendMSCloudAgreementMessages", new object[] {
                        itemId,
                        webPortalUrl,
                        email});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Azure.GuestUsersPaged> GetExternalUsers(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            // Paging and filtering values go to the remote operation, and no bounds are checked
            // here. For example, startRow 20 and maximumRows 10 are sent exactly as given.
            object[]  results = await InvokeTaskAsync("GetExternalUsers", new object[] {
                        itemId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            // The paged result is cast to GuestUsersPaged. A null result is returned as null.
            return ((TalleRex.EnterpriseServer.Base.Azure.GuestUsersPaged)(results[0]));
        }
    }
}
