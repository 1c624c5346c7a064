/*
 * Acts as a client-side SOAP proxy for enterprise-server operations on online services: security
 * policies, user enabling, Azure rate cards, billing charts and consumption reports, O365 licence
 * and service-plan changes, service-property records and Skype Online user plans. Each method
 * packs its parameters into an object array and passes it, with the operation name, to Invoke
 * inherited from TalleRex.Core.Web.ServiceProxy. Methods with a return value cast element 0 of the
 * returned array to the declared type, and void methods discard that array. No method here reads
 * or writes a field, so the calls share no state and can be made in any order.
 */
namespace TalleRex.EnterpriseServer
{
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    public partial class esMicrosoftOnlineServices : TalleRex.Core.Web.ServiceProxy, IesMicrosoftOnlineServicesContract
    {
        /// <summary>
        /// Sends itemId, subscriptionId and tenantId as a document/literal, wrapped SOAP call. The
        /// SOAP action's last segment, the string given to Invoke and the method name are all the
        /// same word. Renaming one of them means changing all three together.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetSecurityPolicy", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter.SecurityPolicy GetSecurityPolicy(int itemId, string subscriptionId, string tenantId)
        {
            // The array is positional and mirrors the parameter list, so reordering the
            // declaration or the array on its own would pair values with the wrong parameters.
            // Here subscriptionId and tenantId are both strings, so a swap would still compile.
            object[] results = this.Invoke("GetSecurityPolicy", new object[] {
                        itemId,
                        subscriptionId,
                        tenantId});
            // The reply's single return value sits at index 0. A value of another type makes this
            // cast throw InvalidCastException, and a null reply comes back to the caller as null.
            return ((TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter.SecurityPolicy)(results[0]));
        }
        
        /// <summary>
        /// Void operation: the array returned by Invoke is dropped, so an exception from Invoke is
        /// the only failure signal the caller gets. securityEmails goes out as given, and a null or
        /// empty array is not checked here.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateSecurityPolicySecurityContactEmails", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateSecurityPolicySecurityContactEmails(int itemId, string subscriptionId, string[] securityEmails, string tenantId)
        {
            this.Invoke("UpdateSecurityPolicySecurityContactEmails", new object[] {
                        itemId,
                        subscriptionId,
                        securityEmails,
                        tenantId});
        }
        
        /// <summary>
        /// Sends itemId and role and returns the reply as bool. Unboxing a null element to bool
        /// throws NullReferenceException, so this method can never hand back a missing value as
        /// false.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/IsAssignApiAppWithRoleToSubscription", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsAssignApiAppWithRoleToSubscription(int itemId, string role)
        {
            object[] results = this.Invoke("IsAssignApiAppWithRoleToSubscription", new object[] {
                        itemId,
                        role});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// The enabled flag is forwarded unchanged, so the same call serves both enabling and
        /// disabling. Because nothing comes back, the caller cannot see the resulting state from
        /// this call.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetO365UserEnabling", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetO365UserEnabling(int itemId, int accountId, bool enabled)
        {
            this.Invoke("SetO365UserEnabling", new object[] {
                        itemId,
                        accountId,
                        enabled});
        }
        
        /// <summary>
        /// Filter, paging and sort values are forwarded without any check. For example, maximumRows
        /// 20 with startRowIndex 40 reaches the server exactly as given, and zero or negative
        /// values are not rejected on this side. The result is a single MetersPaged object, not an
        /// array.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAzureRateCadrMetersPaged", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.MetersPaged GetAzureRateCadrMetersPaged(string filterColumn, string filterValue, string filterAdditionalExpression, int maximumRows, int startRowIndex, string sortColumn)
        {
            object[] results = this.Invoke("GetAzureRateCadrMetersPaged", new object[] {
                        filterColumn,
                        filterValue,
                        filterAdditionalExpression,
                        maximumRows,
                        startRowIndex,
                        sortColumn});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.MetersPaged)(results[0]));
        }
        
        /// <summary>
        /// Unlike the int ids used elsewhere in this class, meterId is a long. The reply is cast to
        /// a Rate array, so a null reply yields a null array rather than an empty one.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAzureRateCardMeteRates", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.Rate[] GetAzureRateCardMeteRates(long meterId)
        {
            object[] results = this.Invoke("GetAzureRateCardMeteRates", new object[] {
                        meterId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.Rate[])(results[0]));
        }
        
        /// <summary>
        /// The operation takes no parameters, so an empty argument array is passed instead of null.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAzureRateCards", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.RateCard[] GetAzureRateCards()
        {
            object[] results = this.Invoke("GetAzureRateCards", new object[0]);
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.RateCard[])(results[0]));
        }
        
        /// <summary>
        /// The date is sent as three separate ints, and nothing here checks that they form a real
        /// date. For example, billingMonth 13 or currentDay 0 goes out unchanged.
        /// organizationItemId comes first and resourceGroups last.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAzureBurnRateData", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Azure.BurnRateData GetAzureBurnRateData(int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isSystemLevelMode, string[] resourceGroups)
        {
            object[] results = this.Invoke("GetAzureBurnRateData", new object[] {
                        organizationItemId,
                        billingYear,
                        billingMonth,
                        currentDay,
                        isSystemLevelMode,
                        resourceGroups});
            return ((TalleRex.EnterpriseServer.Base.Azure.BurnRateData)(results[0]));
        }
        
        /// <summary>
        /// Sends eight values. resourceGroup (a single string, sixth) and resourceGroups (an array,
        /// eighth) are separate positions and must not be confused. resourceCategory and
        /// resourceGroup are adjacent strings, so swapping them would still compile.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAzureCostByResourcesData", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.ResourcesChart.AzureResourcesDataChart GetAzureCostByResourcesData(int organizationItemId, int billingYear, int billingMonth, int currentDay, string resourceCategory, string resourceGroup, bool isSystemLevelMode, string[] resourceGroups)
        {
            object[] results = this.Invoke("GetAzureCostByResourcesData", new object[] {
                        organizationItemId,
                        billingYear,
                        billingMonth,
                        currentDay,
                        resourceCategory,
                        resourceGroup,
                        isSystemLevelMode,
                        resourceGroups});
            return ((TalleRex.EnterpriseServer.Base.ResourcesChart.AzureResourcesDataChart)(results[0]));
        }
        
        /// <summary>
        /// The DateTime is serialized as an XML dateTime. Its Kind decides whether an offset or a
        /// UTC marker is written, which in turn decides which instant the server reads.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetMinAzureBillingDate", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetMinAzureBillingDate(int packageId, System.DateTime minAzureBillingDate)
        {
            this.Invoke("SetMinAzureBillingDate", new object[] {
                        packageId,
                        minAzureBillingDate});
        }
        
        /// <summary>
        /// Void counterpart of GenerateConsumptionReportData: this one also sends a directory and a
        /// file name. This method only forwards those two strings; it opens or writes no file
        /// itself and returns nothing to confirm success.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GenerateConsumptionReportFile", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void GenerateConsumptionReportFile(int itemId, int packageId, string directory, string file, int billingYear, int billingMonth, bool isAdminFormat)
        {
            // Order is itemId, packageId, directory, file, billingYear, billingMonth,
            // isAdminFormat. The two ids and the two period ints are same-typed neighbours, so a
            // swap would still compile.
            this.Invoke("GenerateConsumptionReportFile", new object[] {
                        itemId,
                        packageId,
                        directory,
                        file,
                        billingYear,
                        billingMonth,
                        isAdminFormat});
        }
        
        /// <summary>
        /// Uses the same inputs as GenerateConsumptionReportFile minus directory and file, and
        /// returns the report content instead. The return attribute makes the byte array travel as
        /// base64 text inside the XML reply.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GenerateConsumptionReportData", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] GenerateConsumptionReportData(int itemId, int packageId, int billingYear, int billingMonth, bool isAdminFormat)
        {
            object[] results = this.Invoke("GenerateConsumptionReportData", new object[] {
                        itemId,
                        packageId,
                        billingYear,
                        billingMonth,
                        isAdminFormat});
            // The reply is cast to byte[], so a null reply yields null rather than an empty array.
            return ((byte[])(results[0]));
        }
        
        /// <summary>
        /// Takes only the billing period and no organization id, unlike the per-resource variant
        /// below. Both variants return the same PerDayStackData type.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAzurePerDayPerOrganizationData", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Azure.PerDayStackData GetAzurePerDayPerOrganizationData(int billingYear, int billingMonth, int currentDay)
        {
            object[] results = this.Invoke("GetAzurePerDayPerOrganizationData", new object[] {
                        billingYear,
                        billingMonth,
                        currentDay});
            return ((TalleRex.EnterpriseServer.Base.Azure.PerDayStackData)(results[0]));
        }
        
        /// <summary>
        /// Matches GetAzureBurnRateData in order and types, except that the fifth value is named
        /// isAdminReport. That bool sits between currentDay and resourceGroups.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAzurePerDayPerResourceData", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Azure.PerDayStackData GetAzurePerDayPerResourceData(int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isAdminReport, string[] resourceGroups)
        {
            object[] results = this.Invoke("GetAzurePerDayPerResourceData", new object[] {
                        organizationItemId,
                        billingYear,
                        billingMonth,
                        currentDay,
                        isAdminReport,
                        resourceGroups});
            return ((TalleRex.EnterpriseServer.Base.Azure.PerDayStackData)(results[0]));
        }
        
        /// <summary>
        /// Parameter order differs from the other billing calls: the year and month come first and
        /// organizationItemId is last. All three are ints, so passing them in the order used by
        /// GetAzureBurnRateData would compile but send the wrong values.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAzureConsumedReport", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Azure.ConsumedReport GetAzureConsumedReport(int billingYear, int billingMonth, int organizationItemId)
        {
            object[] results = this.Invoke("GetAzureConsumedReport", new object[] {
                        billingYear,
                        billingMonth,
                        organizationItemId});
            return ((TalleRex.EnterpriseServer.Base.Azure.ConsumedReport)(results[0]));
        }
        
        /// <summary>
        /// Returns the server's ResultObject. Success or failure is carried inside that object
        /// rather than by an exception, unless Invoke itself throws.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SyncAzureCustomerBudget", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject SyncAzureCustomerBudget(int itemId)
        {
            object[] results = this.Invoke("SyncAzureCustomerBudget", new object[] {
                        itemId});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <summary>
        /// itemId and accountId are both ints in this order, so swapping them compiles and goes
        /// unnoticed here.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SynchronizeAadUsersAdditionalAttributes", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject SynchronizeAadUsersAdditionalAttributes(int itemId, int accountId)
        {
            object[] results = this.Invoke("SynchronizeAadUsersAdditionalAttributes", new object[] {
                        itemId,
                        accountId});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <summary>
        /// Sends only itemId and returns the eligibility object exactly as the server built it.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CheckAzureProductUpgradeEligibility", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.AzureProductUpgradesEligibility CheckAzureProductUpgradeEligibility(int itemId)
        {
            object[] results = this.Invoke("CheckAzureProductUpgradeEligibility", new object[] {
                        itemId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.AzureProductUpgradesEligibility)(results[0]));
        }
        
        /// <summary>
        /// The int reply is unboxed from element 0. A null element would throw
        /// NullReferenceException rather than produce zero.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RunAzureTransitionToAzurePlanTask", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int RunAzureTransitionToAzurePlanTask(int itemId)
        {
            object[] results = this.Invoke("RunAzureTransitionToAzurePlanTask", new object[] {
                        itemId});
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// The return attribute marks the reply element as nillable. Casting a null element to
        /// Nullable&lt;DateTime&gt; yields null without an exception, unlike the int and bool casts
        /// in this class.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAzureUtilizationRecordsLastTime", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> GetAzureUtilizationRecordsLastTime(int itemId)
        {
            object[] results = this.Invoke("GetAzureUtilizationRecordsLastTime", new object[] {
                        itemId});
            // A null result here is a legitimate reply, not an error, so callers must check
            // HasValue before reading the value.
            return ((System.Nullable<System.DateTime>)(results[0]));
        }
        
        /// <summary>
        /// Sends itemId with subscriptionId and returns the server's bool. A missing reply value
        /// throws on unboxing instead of reading as false.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SubscriptionIsAzurePlan", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SubscriptionIsAzurePlan(int itemId, string subscriptionId)
        {
            object[] results = this.Invoke("SubscriptionIsAzurePlan", new object[] {
                        itemId,
                        subscriptionId});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// The reply is cast to string, so a null from the server reaches the caller as null.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAzurePlanSubscription", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetAzurePlanSubscription(int itemId)
        {
            object[] results = this.Invoke("GetAzurePlanSubscription", new object[] {
                        itemId});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// The operation takes no parameters and returns bytes that arrive as base64 text in the
        /// XML reply. A null reply yields null.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDemoPdfDocument", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] GetDemoPdfDocument()
        {
            object[] results = this.Invoke("GetDemoPdfDocument", new object[0]);
            return ((byte[])(results[0]));
        }
        
        /// <summary>
        /// Sends only itemId and returns the server's bool verdict. No credentials are passed from
        /// this side.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CheckAdminCredentials", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckAdminCredentials(int itemId)
        {
            object[] results = this.Invoke("CheckAdminCredentials", new object[] {
                        itemId});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Sends itemId and returns the server's ResultObject. Any outcome detail has to be read
        /// from that object.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CleanUpO365LocalOnly", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject CleanUpO365LocalOnly(int itemId)
        {
            object[] results = this.Invoke("CleanUpO365LocalOnly", new object[] {
                        itemId});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <summary>
        /// actionsData is an array of strings that this method neither parses nor validates. Unlike
        /// RunChangeO365LicensesTask, this call takes no itemId. It returns one
        /// ChangeO365LicenseResultObject array as the server built it.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ChangeO365UsersLicenses", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ChangeO365LicenseResultObject[] ChangeO365UsersLicenses(string[] actionsData, UserInfo selectedUser)
        {
            object[] results = this.Invoke("ChangeO365UsersLicenses", new object[] {
                        actionsData,
                        selectedUser});
            return ((TalleRex.Providers.Common.ChangeO365LicenseResultObject[])(results[0]));
        }
        
        /// <summary>
        /// Takes the same actionsData and selectedUser as ChangeO365UsersLicenses, preceded by
        /// itemId. It returns an int instead of a result array.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RunChangeO365LicensesTask", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int RunChangeO365LicensesTask(int itemId, string[] actionsData, UserInfo selectedUser)
        {
            object[] results = this.Invoke("RunChangeO365LicensesTask", new object[] {
                        itemId,
                        actionsData,
                        selectedUser});
            // Unboxing a null element throws NullReferenceException, so a missing reply never
            // reads as zero.
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// Sends only actionsData and returns the same result type as ChangeO365UsersLicenses.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ChangeO365UsersServicePlans", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ChangeO365LicenseResultObject[] ChangeO365UsersServicePlans(string[] actionsData)
        {
            object[] results = this.Invoke("ChangeO365UsersServicePlans", new object[] {
                        actionsData});
            return ((TalleRex.Providers.Common.ChangeO365LicenseResultObject[])(results[0]));
        }
        
        /// <summary>
        /// This name differs from the next operation by a single letter ("Services" versus
        /// "Service"). This one takes no arguments, so the Invoke strings must stay exact to reach
        /// the right operation.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/IsExistsMsolServicesProperties", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsExistsMsolServicesProperties()
        {
            object[] results = this.Invoke("IsExistsMsolServicesProperties", new object[0]);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Singular form that takes a serviceId; compare the argument-free plural form above. The
        /// bool reply is unboxed and throws if it is null.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/IsExistsMsolServiceProperties", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsExistsMsolServiceProperties(int serviceId)
        {
            object[] results = this.Invoke("IsExistsMsolServiceProperties", new object[] {
                        serviceId});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Void operation with no arguments: nothing is sent or returned, so only an exception from
        /// Invoke signals failure.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/DeleteMsolServicesProperties", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteMsolServicesProperties()
        {
            this.Invoke("DeleteMsolServicesProperties", new object[0]);
        }
        
        /// <summary>
        /// Sends userId rather than the itemId used by most calls here. The result is cast to a
        /// ServiceInfo array, so a null reply yields null.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAllMsolServices", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServiceInfo[] GetAllMsolServices(int userId)
        {
            object[] results = this.Invoke("GetAllMsolServices", new object[] {
                        userId});
            return ((ServiceInfo[])(results[0]));
        }
        
        /// <summary>
        /// planItemId is a nullable int marked IsNullable, so a null is serialized as an explicit
        /// nil element rather than left out. The order is itemId, planItemId, accountId, planId,
        /// mostly same-typed ints, so misplacing them still compiles.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetSkypeOnlineUserPlan", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.BoolResult SetSkypeOnlineUserPlan(int itemId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> planItemId, int accountId, int planId)
        {
            object[] results = this.Invoke("SetSkypeOnlineUserPlan", new object[] {
                        itemId,
                        planItemId,
                        accountId,
                        planId});
            return ((TalleRex.Providers.Common.BoolResult)(results[0]));
        }
        
        /// <summary>
        /// The plan object is serialized whole into the request. It travels third, after itemId and
        /// accountId.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetSkypeOnlineUserGeneralSettings", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.BoolResult SetSkypeOnlineUserGeneralSettings(int itemId, int accountId, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan plan)
        {
            object[] results = this.Invoke("SetSkypeOnlineUserGeneralSettings", new object[] {
                        itemId,
                        accountId,
                        plan});
            return ((TalleRex.Providers.Common.BoolResult)(results[0]));
        }
        
        /// <summary>
        /// Sends itemID and planId in that order and returns the plan object as deserialized from
        /// the reply. A null reply comes back to the caller as null.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetSkypeOnlineUserPlan", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan GetSkypeOnlineUserPlan(int itemID, int planId)
        {
            object[] results = this.Invoke("GetSkypeOnlineUserPlan", new object[] {
                        itemID,
                        planId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan)(results[0]));
        }
    }
}
