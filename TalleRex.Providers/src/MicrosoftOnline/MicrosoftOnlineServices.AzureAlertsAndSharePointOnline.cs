/*
 * Client-side stubs that forward Azure alert, Azure resource, SharePoint Online, customer
 * agreement, tenant user, file and customer-check operations to a remote SOAP web service, one
 * synchronous call per method. Each method packs its arguments into an object array in declaration
 * order and passes it, with its own method name, to the inherited Invoke. Methods that return a
 * value cast the first element of the reply to their declared type. The SoapDocumentMethod
 * attributes fix every call to literal, wrapped messages whose action and namespaces must match
 * the server's. The SoapHeader attribute sends the proxy's member named Settings as a SOAP header
 * on every call, and these methods read no other state, so they can be called in any order.
 */
using TalleRex.Core.Web;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using System;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace TalleRex.Providers.MicrosoftOnline
{
	public partial class MicrosoftOnlineServices : HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract
	{
		/// <summary>
		/// The SoapHeader attribute makes the framework read the member named Settings at call time
		/// and serialize it into the message header. Changing that member therefore affects every
		/// later call made through this proxy, not only this one.
		/// </summary>
		[SoapHeader("Settings")]
		[SoapDocumentMethod("http://elvilio/TalleRex/server/CreateOrUpdateAzureMetricAlert", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public MetricAlertTemplate CreateOrUpdateAzureMetricAlert(OrganizationO365Settings o365Settings, string resourceGroup, string locationForNewResourceGroup, string name, string description, string resourceId, string actionGroupId, bool enabled, int severity, string evaluationFrequency, string windowSize, MetricCriteria[] metricCriterias)
		{
			// The framework maps array elements by position onto this method's parameters, so the
			// twelve values must stay in the same order as the signature. Reordering one without
			// the other puts values in the wrong message elements. The string must equal this
			// method's own name, because Invoke uses it to look up the serialization metadata
			// built from the attributes above.
			object[] @object = base.Invoke("CreateOrUpdateAzureMetricAlert", new object[] { o365Settings, resourceGroup, locationForNewResourceGroup, name, description, resourceId, actionGroupId, enabled, severity, evaluationFrequency, windowSize, metricCriterias });
			// Element 0 holds the deserialized return value. A reply of any other type fails here
			// with an InvalidCastException rather than inside Invoke.
			return (MetricAlertTemplate)@object[0];
		}

		/// <summary>
		/// The action and request name in this attribute must stay identical to the server's
		/// operation name as spelled. The method name and the string passed to Invoke must also
		/// agree with each other, or the call cannot be routed.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/server/DeleteAzureMetrisAlert", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public void DeleteAzureMetrisAlert(OrganizationO365Settings o365Settings, string resourceGroup, string templateName, string resourceType)
		{
			// Nothing comes back from a void call, so a fault reported by the server surfaces only
			// as an exception thrown out of Invoke.
			base.Invoke("DeleteAzureMetrisAlert", new object[] { o365Settings, resourceGroup, templateName, resourceType });
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/GetAzureActivityLogAlert", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public ActivityLogAlertTemplate GetAzureActivityLogAlert(OrganizationO365Settings o365Settings, string resourceGroup, string name)
		{
			// Three arguments are sent: the organization settings, then the resource group, then
			// the alert name, in that order.
			object[] @object = base.Invoke("GetAzureActivityLogAlert", new object[] { o365Settings, resourceGroup, name });
			return (ActivityLogAlertTemplate)@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/GetAzureAlertRules", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public AlertTemplate[] GetAzureAlertRules(OrganizationO365Settings o365Settings)
		{
			// The settings object is the only argument, so the list returned depends entirely on
			// what those settings point the server at.
			object[] @object = base.Invoke("GetAzureAlertRules", new object[] { o365Settings });
			return (AlertTemplate[])@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/GetAzureResources", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public AzureResource[] GetAzureResources(OrganizationO365Settings o365Settings)
		{
			// The returned array is cast directly, with no copying or filtering on this side.
			object[] @object = base.Invoke("GetAzureResources", new object[] { o365Settings });
			return (AzureResource[])@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/GetAzureActivityLogOperations", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public ActivityLogOperation[] GetAzureActivityLogOperations(OrganizationO365Settings o365Settings, string resourceType)
		{
			// The resourceType string goes to the server unchanged; no check of its format is made
			// before sending.
			object[] @object = base.Invoke("GetAzureActivityLogOperations", new object[] { o365Settings, resourceType });
			return (ActivityLogOperation[])@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/GetAzureMetricDefinitions", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public MetricDefinition[] GetAzureMetricDefinitions(OrganizationO365Settings o365Settings, string resourceType)
		{
			// This call has the same argument shape as GetAzureActivityLogOperations, but the
			// server operation differs, so swapping the name string would silently return the
			// other kind of data.
			object[] @object = base.Invoke("GetAzureMetricDefinitions", new object[] { o365Settings, resourceType });
			return (MetricDefinition[])@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/GetAzureSavedSearches", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public SavedSearch[] GetAzureSavedSearches(OrganizationO365Settings o365Settings, string workspaceResourceId)
		{
			// The workspace is identified by a resource ID string rather than by a resource group
			// and name as in the metric alert calls.
			object[] @object = base.Invoke("GetAzureSavedSearches", new object[] { o365Settings, workspaceResourceId });
			return (SavedSearch[])@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/CreateOrUpdateAzureLogAlertAction", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public LogAlertActionTemplate CreateOrUpdateAzureLogAlertAction(OrganizationO365Settings o365Settings, string workspaceResourceId, string name, string description, string thresholdOperator, int thresholdValue, string actionGroupId, string customEmailSubject, string severity, string savedSearchName, string savedSearchQuery, int scheduleInterval, int scheduleQueryTimeSpan, bool enabled)
		{
			// Fourteen values are packed here, and their order must track the signature exactly.
			// Severity is a string in this operation, while CreateOrUpdateAzureMetricAlert takes
			// it as an int, so values cannot be passed between the two without conversion.
			object[] @object = base.Invoke("CreateOrUpdateAzureLogAlertAction", new object[] { o365Settings, workspaceResourceId, name, description, thresholdOperator, thresholdValue, actionGroupId, customEmailSubject, severity, savedSearchName, savedSearchQuery, scheduleInterval, scheduleQueryTimeSpan, enabled });
			return (LogAlertActionTemplate)@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/DeleteAzureAzureLogAlertAction", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public void DeleteAzureAzureLogAlertAction(OrganizationO365Settings o365Settings, string templateName)
		{
			// Only a template name is needed here, unlike DeleteAzureMetrisAlert, which also takes
			// a resource group and resource type.
			base.Invoke("DeleteAzureAzureLogAlertAction", new object[] { o365Settings, templateName });
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/VerifySharePointOnlineSiteAvailability", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public bool VerifySharePointOnlineSiteAvailability(OrganizationO365Settings o365Settings)
		{
			// The settings object is the sole input to the availability check.
			object[] @object = base.Invoke("VerifySharePointOnlineSiteAvailability", new object[] { o365Settings });
			// This cast unboxes the reply. It succeeds only if element 0 holds an actual bool; any
			// other boxed type throws.
			return (bool)@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/GetAllSharePointOnlineSiteCollections", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public SharePointOnlineSiteCollection[] GetAllSharePointOnlineSiteCollections(OrganizationO365Settings o365Settings, bool withDetails)
		{
			// With withDetails set to false, the same operation is requested with its detail flag
			// off. Any difference in the returned entries is decided by the server.
			object[] @object = base.Invoke("GetAllSharePointOnlineSiteCollections", new object[] { o365Settings, withDetails });
			return (SharePointOnlineSiteCollection[])@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/GetSharePointOnlineSupportedLanguages", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public int[] GetSharePointOnlineSupportedLanguages(OrganizationO365Settings o365Settings)
		{
			object[] @object = base.Invoke("GetSharePointOnlineSupportedLanguages", new object[] { o365Settings });
			// Each int in the reply is passed through as received; no mapping to names or cultures
			// happens on this side.
			return (int[])@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/CreateSharePointOnlineSiteCollection", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public void CreateSharePointOnlineSiteCollection(SharePointOnlineSiteCollection siteProps, OrganizationO365Settings settings)
		{
			// Unlike most methods above, the site properties come first and the settings second.
			// The array must follow that order.
			base.Invoke("CreateSharePointOnlineSiteCollection", new object[] { siteProps, settings });
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/DeleteSharePointOnlineSiteCollection", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public void DeleteSharePointOnlineSiteCollection(SharePointOnlineSiteCollection siteProps, OrganizationO365Settings settings)
		{
			// This call takes the same arguments in the same order as
			// CreateSharePointOnlineSiteCollection, so only the operation name tells the server to
			// delete instead of create.
			base.Invoke("DeleteSharePointOnlineSiteCollection", new object[] { siteProps, settings });
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/UpdateSharePointOnlineStorageQuotas", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public void UpdateSharePointOnlineStorageQuotas(SharePointOnlineSiteCollection siteProps, OrganizationO365Settings settings)
		{
			// The whole site properties object is sent; which of its fields the server applies as
			// quotas is not decided here.
			base.Invoke("UpdateSharePointOnlineStorageQuotas", new object[] { siteProps, settings });
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/GetSharePointOnlineSitesDiskSpaces", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public SharePointOnlineSiteDiskSpace[] GetSharePointOnlineSitesDiskSpaces(OrganizationO365Settings settings)
		{
			// One settings argument yields an array of per-site disk space entries.
			object[] @object = base.Invoke("GetSharePointOnlineSitesDiskSpaces", new object[] { settings });
			return (SharePointOnlineSiteDiskSpace[])@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/GetSiteCollecion", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public SharePointOnlineSiteCollection GetSiteCollecion(int siteId, OrganizationO365Settings settings)
		{
			// The int site ID precedes the settings in the argument array, matching the signature.
			object[] @object = base.Invoke("GetSiteCollecion", new object[] { siteId, settings });
			return (SharePointOnlineSiteCollection)@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/GetAvailableUsage", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public double GetAvailableUsage(OrganizationO365Settings settings)
		{
			// The reply is unboxed as a double. A boxed value of another numeric type, such as a
			// float, would throw here instead of being converted.
			object[] @object = base.Invoke("GetAvailableUsage", new object[] { settings });
			return (double)@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/GetTenantStorageQuota", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public double GetTenantStorageQuota(OrganizationO365Settings settings)
		{
			// This works the same way as GetAvailableUsage: one settings argument, with element 0
			// unboxed as a double.
			object[] @object = base.Invoke("GetTenantStorageQuota", new object[] { settings });
			return (double)@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/GetCompanyAdministrators", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public SpoUser[] GetCompanyAdministrators(OrganizationO365Settings settings)
		{
			// The users come back as SpoUser entries exactly as deserialized.
			object[] @object = base.Invoke("GetCompanyAdministrators", new object[] { settings });
			return (SpoUser[])@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/CheckCustomerAgreementsExistanse", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public bool CheckCustomerAgreementsExistanse(string customerId)
		{
			// No organization settings are passed. The customer ID string and the Settings header
			// are all the server receives for this check.
			object[] @object = base.Invoke("CheckCustomerAgreementsExistanse", new object[] { customerId });
			return (bool)@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/CreateCustomerAgreement", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public void CreateCustomerAgreement(string customerId, string firstName, string lastName, string email, string phoneNumber, DateTime dateAgreedUtc)
		{
			// The XML serializer writes the DateTime with a zone marker that depends on its Kind.
			// The Kind of dateAgreedUtc therefore reaches the server along with its clock time.
			base.Invoke("CreateCustomerAgreement", new object[] { customerId, firstName, lastName, email, phoneNumber, dateAgreedUtc });
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/GetCustomerAgreements", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public MSCloudAgreement[] GetCustomerAgreements(string customerId)
		{
			// Agreements are looked up by the same customer ID string used in
			// CheckCustomerAgreementsExistanse and CreateCustomerAgreement.
			object[] @object = base.Invoke("GetCustomerAgreements", new object[] { customerId });
			return (MSCloudAgreement[])@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/GetAllTenantUsers", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public string[] GetAllTenantUsers(string tenantId)
		{
			// The tenant is passed as a string here, whereas CustomerExist and
			// IsAllowedDelegateAccessForCustomer take a Guid.
			object[] @object = base.Invoke("GetAllTenantUsers", new object[] { tenantId });
			return (string[])@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/FileExists", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public bool FileExists(FileNameContainer filePath)
		{
			// The path travels wrapped in a FileNameContainer, while FilesExists and GetFiles take
			// a plain folder string and pattern.
			object[] @object = base.Invoke("FileExists", new object[] { filePath });
			return (bool)@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/FilesExists", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public bool FilesExists(string folderName, string pattern)
		{
			// Folder and pattern are sent as separate strings. Any matching is done by the server,
			// not by this proxy.
			object[] @object = base.Invoke("FilesExists", new object[] { folderName, pattern });
			return (bool)@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/FileCreate", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public void FileCreate(FileNameContainer filePath)
		{
			// No result is returned, so the only failure signal is an exception from Invoke.
			base.Invoke("FileCreate", new object[] { filePath });
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/FileDelete", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public void FileDelete(FileNameContainer filePath)
		{
			// This takes the same FileNameContainer argument as FileCreate and FileExists, and
			// likewise reports failure only by an exception from Invoke.
			base.Invoke("FileDelete", new object[] { filePath });
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/GetFiles", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public string[] GetFiles(string folderName, string pattern)
		{
			// The same folder and pattern pair as FilesExists returns the matching names instead
			// of a single flag.
			object[] @object = base.Invoke("GetFiles", new object[] { folderName, pattern });
			return (string[])@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/CustomerExist", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public BoolResult CustomerExist(Guid tenantId)
		{
			// The Guid is serialized as its standard string form. The answer is wrapped in a
			// BoolResult rather than a bare bool.
			object[] @object = base.Invoke("CustomerExist", new object[] { tenantId });
			return (BoolResult)@object[0];
		}

		[SoapDocumentMethod("http://elvilio/TalleRex/server/IsAllowedDelegateAccessForCustomer", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[SoapHeader("Settings")]
		public BoolResult IsAllowedDelegateAccessForCustomer(Guid tenantId)
		{
			// This has the same shape as CustomerExist, a Guid in and a BoolResult out, so only
			// the operation name separates the two checks.
			object[] @object = base.Invoke("IsAllowedDelegateAccessForCustomer", new object[] { tenantId });
			return (BoolResult)@object[0];
		}
	}
}
