/*
 * Asynchronous client proxy that forwards Microsoft Online operations to a remote SOAP service
 * bound as MicrosoftOnlineServicesSoap. The operations cover tenant users, files, customers,
 * budgets, product upgrades, domains, directory users and API client credentials. Each method
 * packs its parameters into an object array in declaration order and awaits the inherited
 * InvokeAsync with the operation name. It then casts the first element of the returned array to
 * its own return type, or ignores the reply when the task carries no value. The methods keep no
 * state of their own and do not depend on one another, so they can be called in any order.
 * DebuggerStepThrough makes the debugger step over these thin wrappers.
 */
namespace TalleRex.Providers.MicrosoftOnline
{
  /// <remarks/>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
  [global::System.Diagnostics.DebuggerStepThroughAttribute()]
  [global::System.ComponentModel.DesignerCategoryAttribute("code")]
  [global::System.ComponentModel.ToolboxItemAttribute(false)]
  [global::System.Web.Services.WebServiceBindingAttribute(Name = "MicrosoftOnlineServicesSoap", Namespace = "http://elvilio/TalleRex/server/")]
  [global::TalleRex.Core.Web.SecurityPolicy("ServerPolicy")]
  public partial class MicrosoftOnlineServices : global::TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract
  {
    /// <summary>
    /// Sends the tenant id as the only argument and returns the reply as a string array. Here the
    /// tenant id is a string, while most tenant-scoped calls below take a Guid, so callers pass the
    /// text unparsed.
    /// </summary>
    public async global::System.Threading.Tasks.Task<string[]> GetAllTenantUsersAsync(string tenantId)
    {
      // The operation name must match the remote operation exactly, and the array order is the
      // order in which the values are sent, so reordering elements changes which value lands in
      // which remote parameter.
      object[] results = await this.InvokeAsync("GetAllTenantUsers", new object[] {
                    tenantId});
      // results[0] carries the return value. A null reply stays null after this reference cast,
      // and a reply of any other type throws InvalidCastException.
      return ((string[])(results[0]));
    }

    /// <summary>
    /// The path travels inside a FileNameContainer object rather than as a bare string.
    /// </summary>
    public async global::System.Threading.Tasks.Task<bool> FileExistsAsync(global::TalleRex.Providers.Common.FileNameContainer filePath)
    {
      object[] results = await this.InvokeAsync("FileExists", new object[] {
                    filePath});
      // Unboxing to bool: a null first element throws NullReferenceException instead of yielding
      // false.
      return ((bool)(results[0]));
    }

    /// <summary>
    /// Folder name goes first and pattern second; both are strings, so swapping them compiles but
    /// sends each value in the other's position.
    /// </summary>
    public async global::System.Threading.Tasks.Task<bool> FilesExistsAsync(string folderName, string pattern)
    {
      object[] results = await this.InvokeAsync("FilesExists", new object[] {
                    folderName,
                    pattern});
      return ((bool)(results[0]));
    }

    /// <summary>
    /// No return value: the task completes once InvokeAsync does, and the returned array is never
    /// read. Failures surface only as exceptions from the awaited call.
    /// </summary>
    public async global::System.Threading.Tasks.Task FileCreateAsync(global::TalleRex.Providers.Common.FileNameContainer filePath)
    {
      await this.InvokeAsync("FileCreate", new object[] {
                    filePath});
    }

    /// <summary>
    /// Same single FileNameContainer argument as FileExistsAsync and FileCreateAsync, with no reply
    /// read.
    /// </summary>
    public async global::System.Threading.Tasks.Task FileDeleteAsync(global::TalleRex.Providers.Common.FileNameContainer filePath)
    {
      await this.InvokeAsync("FileDelete", new object[] {
                    filePath});
    }

    /// <summary>
    /// Takes the same folder and pattern pair as FilesExistsAsync but returns the matching names
    /// instead of a flag.
    /// </summary>
    public async global::System.Threading.Tasks.Task<string[]> GetFilesAsync(string folderName, string pattern)
    {
      object[] results = await this.InvokeAsync("GetFiles", new object[] {
                    folderName,
                    pattern});
      return ((string[])(results[0]));
    }

    /// <summary>
    /// Returns a BoolResult object rather than a plain bool, so a null reply reaches the caller as
    /// null instead of throwing as the bool methods do.
    /// </summary>
    public async global::System.Threading.Tasks.Task<global::TalleRex.Providers.Common.BoolResult> CustomerExistAsync(System.Guid tenantId)
    {
      object[] results = await this.InvokeAsync("CustomerExist", new object[] {
                    tenantId});
      return ((global::TalleRex.Providers.Common.BoolResult)(results[0]));
    }

    /// <summary>
    /// Same Guid-in, BoolResult-out shape as CustomerExistAsync, under a different operation name.
    /// </summary>
    public async global::System.Threading.Tasks.Task<global::TalleRex.Providers.Common.BoolResult> IsAllowedDelegateAccessForCustomerAsync(System.Guid tenantId)
    {
      object[] results = await this.InvokeAsync("IsAllowedDelegateAccessForCustomer", new object[] {
                    tenantId});
      return ((global::TalleRex.Providers.Common.BoolResult)(results[0]));
    }

    public async global::System.Threading.Tasks.Task<global::TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Profile> GetProfileByTenantIdAsync(System.Guid tenantId)
    {
      object[] results = await this.InvokeAsync("GetProfileByTenantId", new object[] {
                    tenantId});
      return ((global::TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Profile)(results[0]));
    }

    /// <summary>
    /// Both values are boxed into the array: tenantId at index 0 and budget at index 1.
    /// </summary>
    public async global::System.Threading.Tasks.Task SetCustomerBudgetAsync(System.Guid tenantId, decimal budget)
    {
      await this.InvokeAsync("SetCustomerBudget", new object[] {
                    tenantId,
                    budget});
    }

    /// <summary>
    /// The decimal is unboxed, so a null reply throws NullReferenceException rather than reading as
    /// a zero budget.
    /// </summary>
    public async global::System.Threading.Tasks.Task<decimal> GetCustomerBudgetAsync(System.Guid tenantId)
    {
      object[] results = await this.InvokeAsync("GetCustomerBudget", new object[] {
                    tenantId});
      return ((decimal)(results[0]));
    }

    /// <summary>
    /// The upgrade calls here take the tenant id as a string, unlike the Guid-based customer calls
    /// above.
    /// </summary>
    public async global::System.Threading.Tasks.Task<global::TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.AzureProductUpgradesEligibility> CheckProductUpgradeEligibilityAsync(string tenantId)
    {
      object[] results = await this.InvokeAsync("CheckProductUpgradeEligibility", new object[] {
                    tenantId});
      return ((global::TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.AzureProductUpgradesEligibility)(results[0]));
    }

    public async global::System.Threading.Tasks.Task<string> CreateProductUpgradeRequestAsync(string tenantId)
    {
      object[] results = await this.InvokeAsync("CreateProductUpgradeRequest", new object[] {
                    tenantId});
      return ((string)(results[0]));
    }

    /// <summary>
    /// Sends tenantId and upgradeId in that order and unboxes the bool reply, which throws on a
    /// null first element.
    /// </summary>
    public async global::System.Threading.Tasks.Task<bool> CheckStatusProductUpgradeRequestAsync(string tenantId, string upgradeId)
    {
      object[] results = await this.InvokeAsync("CheckStatusProductUpgradeRequest", new object[] {
                    tenantId,
                    upgradeId});
      return ((bool)(results[0]));
    }

    /// <summary>
    /// The operation takes no inputs, so an empty argument array is sent.
    /// </summary>
    public async global::System.Threading.Tasks.Task<string> GetAzurePlanCatalogItemIdAsync()
    {
      object[] results = await this.InvokeAsync("GetAzurePlanCatalogItemId", new object[] {
                });
      return ((string)(results[0]));
    }

    /// <summary>
    /// Sends the tenant id and the whole O365Profile object, the same type
    /// GetProfileByTenantIdAsync returns, and passes back the ResultObject reply.
    /// </summary>
    public async global::System.Threading.Tasks.Task<global::TalleRex.Providers.Common.ResultObject> UpdateProfileAsync(System.Guid tenantId, global::TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Profile profile)
    {
      object[] results = await this.InvokeAsync("UpdateProfile", new object[] {
                    tenantId,
                    profile});
      return ((global::TalleRex.Providers.Common.ResultObject)(results[0]));
    }

    public async global::System.Threading.Tasks.Task<global::TalleRex.Providers.MicrosoftOnlineServices.Office365.O365CustomerCreateResult> CreateCustomerAsync(global::TalleRex.Providers.MicrosoftOnlineServices.Office365.O365CreateCustomer customer)
    {
      object[] results = await this.InvokeAsync("CreateCustomer", new object[] {
                    customer});
      return ((global::TalleRex.Providers.MicrosoftOnlineServices.Office365.O365CustomerCreateResult)(results[0]));
    }

    /// <summary>
    /// Awaited only for completion; any reply is discarded, as in
    /// DeletePartnerCustomerRelationshipAsync below.
    /// </summary>
    public async global::System.Threading.Tasks.Task DeleteCustomerAsync(System.Guid tenantId)
    {
      await this.InvokeAsync("DeleteCustomer", new object[] {
                    tenantId});
    }

    public async global::System.Threading.Tasks.Task DeletePartnerCustomerRelationshipAsync(System.Guid tenantId)
    {
      await this.InvokeAsync("DeletePartnerCustomerRelationship", new object[] {
                    tenantId});
    }

    /// <summary>
    /// The domain calls from here on take OrganizationO365Settings at index 0 and the domain name
    /// at index 1.
    /// </summary>
    public async global::System.Threading.Tasks.Task<global::TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfoResult> AddO365DomainAsync(global::TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName)
    {
      object[] results = await this.InvokeAsync("AddO365Domain", new object[] {
                    orgSettings,
                    domainName});
      return ((global::TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfoResult)(results[0]));
    }

    /// <summary>
    /// The MosDomainTypes value is boxed as the third element after the settings and the domain
    /// name.
    /// </summary>
    public async global::System.Threading.Tasks.Task<global::TalleRex.Providers.Common.ResultObject> ChangeO365DomainTypeAsync(global::TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName, global::TalleRex.Providers.MicrosoftOnlineServices.MosDomainTypes type)
    {
      object[] results = await this.InvokeAsync("ChangeO365DomainType", new object[] {
                    orgSettings,
                    domainName,
                    type});
      return ((global::TalleRex.Providers.Common.ResultObject)(results[0]));
    }

    public async global::System.Threading.Tasks.Task<global::TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfo> GetO365DomainAsync(global::TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName)
    {
      object[] results = await this.InvokeAsync("GetO365Domain", new object[] {
                    orgSettings,
                    domainName});
      return ((global::TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfo)(results[0]));
    }

    /// <summary>
    /// Returns the O365DomainVerificationDns object for the named domain, cast directly from the
    /// first reply element.
    /// </summary>
    public async global::System.Threading.Tasks.Task<global::TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainVerificationDns> GetO365DomainVerificationDnsAsync(global::TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName)
    {
      object[] results = await this.InvokeAsync("GetO365DomainVerificationDns", new object[] {
                    orgSettings,
                    domainName});
      return ((global::TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainVerificationDns)(results[0]));
    }

    public async global::System.Threading.Tasks.Task<global::TalleRex.Providers.Common.ResultObject> VerifyO365DomainAsync(global::TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName)
    {
      object[] results = await this.InvokeAsync("VerifyO365Domain", new object[] {
                    orgSettings,
                    domainName});
      return ((global::TalleRex.Providers.Common.ResultObject)(results[0]));
    }

    /// <summary>
    /// Seven positional arguments: settings at 0, the user's principal name at 1 and object id at
    /// 2, the organization distinguished name at 3, the manager's principal name at 4 and object id
    /// at 5, and the password flag at 6. Several of these are adjacent strings, so a misplaced
    /// argument compiles without error.
    /// </summary>
    public async global::System.Threading.Tasks.Task<global::TalleRex.Providers.HostedSolution.CreateO365UserResult> CreateO365UserAsync(global::TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId, string orgDistinguishedName, string managerPrincipalName, string managerAzureObjectId, bool passwordNeverExpired)
    {
      object[] results = await this.InvokeAsync("CreateO365User", new object[] {
                    orgSettings,
                    userPrincipalName,
                    azureObjectId,
                    orgDistinguishedName,
                    managerPrincipalName,
                    managerAzureObjectId,
                    passwordNeverExpired});
      return ((global::TalleRex.Providers.HostedSolution.CreateO365UserResult)(results[0]));
    }

    /// <summary>
    /// Four arguments in order: settings, principal name, country and the bool password flag, which
    /// is boxed.
    /// </summary>
    public async global::System.Threading.Tasks.Task<global::TalleRex.Providers.HostedSolution.CreateUserInAADResult> CreateUserInAADAsync(global::TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string country, bool passwordNeverExpired)
    {
      object[] results = await this.InvokeAsync("CreateUserInAAD", new object[] {
                    orgSettings,
                    userPrincipalName,
                    country,
                    passwordNeverExpired});
      return ((global::TalleRex.Providers.HostedSolution.CreateUserInAADResult)(results[0]));
    }

    /// <summary>
    /// Takes a Guid tenant id and a delta URL string rather than organization settings, and returns
    /// the UsersResponse reply.
    /// </summary>
    public async global::System.Threading.Tasks.Task<global::TalleRex.Providers.MicrosoftOnlineServices.AzureAD.UsersResponse> GetAADUsersAsync(System.Guid tenantId, string deltaUrl)
    {
      object[] results = await this.InvokeAsync("GetAADUsers", new object[] {
                    tenantId,
                    deltaUrl});
      return ((global::TalleRex.Providers.MicrosoftOnlineServices.AzureAD.UsersResponse)(results[0]));
    }

    public async global::System.Threading.Tasks.Task<global::TalleRex.Providers.MicrosoftOnlineServices.AzureAD.User> GetAADUserAsync(global::TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName)
    {
      object[] results = await this.InvokeAsync("GetAADUser", new object[] {
                    o365Settings,
                    userPrincipalName});
      return ((global::TalleRex.Providers.MicrosoftOnlineServices.AzureAD.User)(results[0]));
    }

    /// <summary>
    /// The DateTime is boxed as the fourth element and the target property is named by the
    /// propertyName string. Nothing is read from the reply.
    /// </summary>
    public async global::System.Threading.Tasks.Task SetAADUserDatePropertyAsync(global::TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName, string propertyName, System.DateTime value)
    {
      await this.InvokeAsync("SetAADUserDateProperty", new object[] {
                    o365Settings,
                    userPrincipalName,
                    propertyName,
                    value});
    }

    /// <summary>
    /// The array reply is cast as a whole, so a null reply stays null rather than becoming an empty
    /// array.
    /// </summary>
    public async global::System.Threading.Tasks.Task<global::TalleRex.Providers.MicrosoftOnlineServices.AzureAD.UserStrongAuthentication[]> GetAADUsersStrongAuthenticationDataAsync(global::TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings)
    {
      object[] results = await this.InvokeAsync("GetAADUsersStrongAuthenticationData", new object[] {
                    orgSettings});
      return ((global::TalleRex.Providers.MicrosoftOnlineServices.AzureAD.UserStrongAuthentication[])(results[0]));
    }

    /// <summary>
    /// The user is identified by both principal name and object id, and the IntResult reply is
    /// returned as received.
    /// </summary>
    public async global::System.Threading.Tasks.Task<global::TalleRex.Providers.ResultObjects.IntResult> RemoveO365UserAsync(global::TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId)
    {
      object[] results = await this.InvokeAsync("RemoveO365User", new object[] {
                    orgSettings,
                    userPrincipalName,
                    azureObjectId});
      return ((global::TalleRex.Providers.ResultObjects.IntResult)(results[0]));
    }

    /// <summary>
    /// IsNullable = true makes XmlSerializer write a null tenantId as an element marked xsi:nil
    /// instead of leaving it out. Boxing an empty Nullable&lt;Guid&gt; puts a null reference into
    /// the array.
    /// </summary>
    public async global::System.Threading.Tasks.Task<global::TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ApiClientCredentialResult> GetO365ApiClientCredentialAsync([global::System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] System.Nullable<System.Guid> tenantId)
    {
      object[] results = await this.InvokeAsync("GetO365ApiClientCredential", new object[] {
                    tenantId});
      return ((global::TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ApiClientCredentialResult)(results[0]));
    }

    /// <summary>
    /// Uses the same nullable tenant id handling as GetO365ApiClientCredentialAsync but returns a
    /// StringResultObject.
    /// </summary>
    public async global::System.Threading.Tasks.Task<global::TalleRex.Providers.ResultObjects.StringResultObject> RegenerateO365ApiClientCredentialAsync([global::System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] System.Nullable<System.Guid> tenantId)
    {
      object[] results = await this.InvokeAsync("RegenerateO365ApiClientCredential", new object[] {
                    tenantId});
      return ((global::TalleRex.Providers.ResultObjects.StringResultObject)(results[0]));
    }
  }
}
