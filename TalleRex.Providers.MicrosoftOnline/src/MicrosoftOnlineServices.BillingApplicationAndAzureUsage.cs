/*
 * Wraps partner-side provisioning and billing calls for an online tenant: it maps profile objects
 * between two shapes, builds Graph and Partner Center API clients from organization settings, and
 * reads or creates customer agreements. The Azure billing part drives Azure PowerShell commands
 * through a runspace that each public method opens, connects and closes in a finally block, and
 * passes to private helpers. Creating the billing application runs in order: look up by display
 * name, create the application and service principal, poll until both are visible, then grant the
 * Reader role. Failures after the application exists delete it again before rethrowing. Usage,
 * rate card and Azure plan calls forward to Partner Center clients, log start and end, and rethrow
 * errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Text.RegularExpressions;
using Microsoft.Azure.ActiveDirectory.GraphClient;
using TalleRex.Core;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.o365.Api;
using TalleRex.Providers.o365.Api.Entities.CrestApi;
using TalleRex.Providers.o365.Api.Entities.CrestApi.RequestEntities;
using TalleRex.Providers.o365.Api.Interfaces;
using Application = TalleRex.Providers.MicrosoftOnlineServices.AzureAD.Application;
using Command = System.Management.Automation.Runspaces.Command;
using ResultObject = TalleRex.Providers.Common.ResultObject;
using User = Microsoft.Azure.ActiveDirectory.GraphClient.User;
using Thread = System.Threading.Thread;

namespace TalleRex.Providers.MicrosoftOnline
{
	public partial class MicrosoftOnlineServices : ExchangeOnline, IMicrosoftOnlineServices, ISharePointOnlineService, IExchangeOnlineServer, IAzureService, ISkypeOnlineService, IAzureInformationProtectionService
	{

		#region Common

		/// <summary>
		/// Copies any collected codes onto the result and marks it failed; an empty list leaves
		/// IsSuccess as it was, and a null list throws from Any().
		/// </summary>
		private void AddErrorCodes(ResultObject result, List<string> errorCodes)
		{
			if (errorCodes.Any())
			{
				foreach (string code in errorCodes)
				{
					result.ErrorCodes.Add(code);
				}
				result.IsSuccess = false;
			}
		}

		#region Convert Methods

		protected CreateCrestCustomer Convert(O365CreateCustomer profile)
		{
			CreateCrestCustomer newProfile = new CreateCrestCustomer();
			newProfile.Domain = profile.Domain;
			newProfile.Password = profile.Password;
			newProfile.UserName = profile.UserName;
			newProfile.Profile = new CrestProfile();
			newProfile.Profile = Convert(profile.Profile);
			return newProfile;
		}

		/// <summary>
		/// The nested Address initializer has no new, so it sets properties on the Address instance
		/// the new O365Profile already holds rather than creating one; Type is not carried over in
		/// this direction.
		/// </summary>
		protected O365Profile Convert(CrestProfile profile)
		{
			return new O365Profile()
			{
				Email = profile.Email,
				CompanyName = profile.CompanyName,
				Culture = profile.Culture,
				Language = profile.Language,
				FirstName = profile.FirstName,
				LastName = profile.LastName,
				Address =
				{
					AddressLine1 = profile.Address.AddressLine1,
					AddressLine2 = profile.Address.AddressLine2,
					City = profile.Address.City,
					Country = profile.Address.Country,
					FirstName = profile.Address.FirstName,
					LastName = profile.Address.LastName,
					PostalCode = profile.Address.PostalCode,
					Region = profile.Address.Region,
					PhoneNumber = profile.Address.PhoneNumber
				}
			};
		}

		/// <summary>
		/// Builds a fresh CrestProfile with its own CrestAddress, so the source address object is
		/// never shared; unlike Copy, this overload also carries Type.
		/// </summary>
		private CrestProfile Convert(O365Profile from)
		{
			CrestProfile to = new CrestProfile();
			to.Email = from.Email;
			to.CompanyName = from.CompanyName;
			to.Culture = from.Culture;
			to.Language = from.Language;
			to.FirstName = from.FirstName;
			to.LastName = from.LastName;
			to.Type = from.Type;
			to.Address = new CrestAddress();
			to.Address.AddressLine1 = from.Address.AddressLine1;
			to.Address.AddressLine2 = from.Address.AddressLine2;
			to.Address.City = from.Address.City;
			to.Address.Country = from.Address.Country;
			to.Address.FirstName = from.Address.FirstName;
			to.Address.LastName = from.Address.LastName;
			to.Address.PostalCode = from.Address.PostalCode;
			to.Address.Region = from.Address.Region;
			to.Address.PhoneNumber = from.Address.PhoneNumber;
			return to;
		}

		/// <summary>
		/// Overwrites fields on an existing target in place and returns the same instance;
		/// to.Address must already be non-null, and to.Type is left unchanged.
		/// </summary>
		protected CrestProfile Copy(O365Profile from, CrestProfile to)
		{
			to.Email = from.Email;
			to.CompanyName = from.CompanyName;
			to.Culture = from.Culture;
			to.Language = from.Language;
			to.FirstName = from.FirstName;
			to.LastName = from.LastName;
			to.Address.AddressLine1 = from.Address.AddressLine1;
			to.Address.AddressLine2 = from.Address.AddressLine2;
			to.Address.City = from.Address.City;
			to.Address.Country = from.Address.Country;
			to.Address.FirstName = from.Address.FirstName;
			to.Address.LastName = from.Address.LastName;
			to.Address.PostalCode = from.Address.PostalCode;
			to.Address.Region = from.Address.Region;
			to.Address.PhoneNumber = from.Address.PhoneNumber;
			return to;
		}

		#endregion

		protected IGraphApiClient GetGraphApiClient(OrganizationO365Settings settings)
		{
			// Registration runs before the client is built, and a missing ClientId is passed on as
			// Guid.Empty.
			O365RegisterApiClientIfNotExist(settings.TenantId, settings.ClientId ?? Guid.Empty, settings.ClientSecret);
			// When TenantId is null, each fallback below calls Guid.NewGuid() separately, so the
			// authority path, tenantId and accountId get three different random values.
			Uri authUri = new Uri(new Uri(MicrosoftLoginUrl), settings.TenantId?.ToString("D") ?? Guid.NewGuid().ToString("D"));

			return new GraphApiClient(tenantId: settings.TenantId?.ToString("D") ?? Guid.NewGuid().ToString("D"),
				authString: authUri.ToString(),
				clientId: settings.ClientId?.ToString("D") ?? Guid.NewGuid().ToString("D"),
				clientSecret: settings.ClientSecret,
				resourceUrl: ResourceUrl,
				accountId: settings.TenantId?.ToString("D") ?? Guid.NewGuid().ToString("D"),
				domain: string.IsNullOrEmpty(settings.Username) ? null :  settings.Username.Split('@').Last());
		}

		protected PartnerClient GetPartnerApiClient(OrganizationO365Settings settings)
		{
			// The authority is built from the class-level DefaultDomain, and credentials come from
			// class-level partner settings; only the tenant ID comes from the organization
			// settings.
			Uri uri = new Uri(new Uri(MicrosoftLoginUrl), DefaultDomain);
			
			// Logs connection parameters without the client secret; with a null TenantId, the GUID
			// logged here and the one passed below come from two separate NewGuid calls and
			// differ.
			Log.WriteWarning($"AuthString: {uri}\r\nClientId: {ClientId}\r\nApiBaseUrl: {ApiBaseUrl}\r\nResourceUrl: {ResourceUrl}\r\nAccountId: {AccountId}\r\nTenantId: {settings.TenantId.GetValueOrDefault(Guid.NewGuid()).ToString("D")}");

			return new PartnerClient(
				baseUri: new Uri(ApiBaseUrl),
				authString: uri.ToString(),
				clientId: ClientId,
				clientSecret: ClientSecret,
				resourceUrl: ResourceUrl,
				partnerAccountId: AccountId,
				tenantId: settings.TenantId.GetValueOrDefault(Guid.NewGuid()).ToString("D"));
		}

		#endregion

		#region Common

		public bool CheckCustomerAgreementsExistanse(string customerId)
		{
			try
			{
				// True when the customer has at least one agreement; errors are logged with the
				// customer ID and rethrown unchanged.
				return PartnerCenterApiClientCustomers.Value.GetCustomerAgreements(customerId).Any();
			}
			catch (Exception exception)
			{
				Log.WriteError("CheckCustomerAgreementsExistanse. customerId=" + customerId, exception);
				throw;
			}
		}

		public void CreateCustomerAgreement(string customerId, string firstName, string lastName, string email,
			string phoneNumber, DateTime dateAgreedUtc, Guid? attestationId)
		{
			try
			{
				// Looks up the partner admin account by the partner's own credentials; its
				// ObjectId is sent as the user recording the agreement.
				MsolUser partnerAdmin = GetMsolUser(PartnerUserName, PartnerPassword, PartnerUserName);
				AgreementContact contact = new AgreementContact() { FirstName = firstName, LastName = lastName, Email = email, PhoneNumber = phoneNumber };
				MSCloudAgreement agreement = new MSCloudAgreement(){Contact = contact, DateAgreedUtc = dateAgreedUtc};
				Log.WriteInfo($"CreateCustomerAgreement. partnerAdmin.ObjectId={partnerAdmin.ObjectId}");
				PartnerCenterApiClientCustomers.Value.CreateCustomerAgreement(customerId, partnerAdmin.ObjectId.ToString(), agreement, attestationId);
			}
			catch (Exception exception)
			{
				Log.WriteError("CreateCustomerAgreement. customerId=" + customerId, exception);
				throw;
			}
		}

		public MSCloudAgreement[] GetCustomerAgreements(string customerId)
		{
			try
			{
				return
					PartnerCenterApiClientCustomers.Value.GetCustomerAgreements(customerId);
			}
			catch (Exception exception)
			{
				Log.WriteError("GetCustomerAgreements. customerId=" + customerId, exception);
				throw;
			}
		}

		public bool IsMfaEnabled(string userPrincipalName)
		{
			Runspace runspace = null;
			try
			{
				runspace = _runspaceHelper.OpenRunspace();
				object[] errors;
				// Authentication uses the partner credentials, or the application client and
				// refresh token when UseRefreshTokenForApiAuth is set; connection errors come back
				// in the out array instead of being thrown, so the first one is raised here.
				_runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors,
					TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken,
					UseRefreshTokenForApiAuth);
				if (errors.Length != 0)
				{
					throw new ApplicationException(errors[0].ToString());
				}

				// The UPN is placed inside a single-quoted PowerShell literal and escaped first;
				// the pipeline keeps the user only when StrongAuthenticationMethods has entries,
				// so an empty output means MFA is off.
				string connectToMsol = "Get-MsolUser -UserPrincipalName '" + EscapePowerShellLiteral(userPrincipalName) +
										"' | where {$_.StrongAuthenticationMethods.Count -gt 0} | Select-Object -Property UserPrincipalName | Sort-Object userprincipalname";
				// The second argument marks the text as a script, so the whole pipeline, not a
				// single cmdlet name, is run.
				Command command = new Command(connectToMsol, true);
				PSObject user =
					_runspaceHelper.ExecuteShellCommand(runspace, command, false, out errors).FirstOrDefault();
				if (errors.Length != 0)
				{
					// A missing user is reported as not MFA-enabled rather than as an error; any
					// other error text is raised.
					if (errors[0].ToString().Contains("User Not Found"))
					{
						return false;
					}
					throw new ApplicationException(errors[0].ToString());
				}
				return user != null;
			}
			catch (Exception exception)
			{
				Log.WriteError("IsMfaEnabled", exception);
				throw;
			}
			finally
			{
				// Runs on every path, including when OpenRunspace failed and runspace is still
				// null.
				_runspaceHelper.CloseRunspace(runspace);
			}
		}

		private static string EscapePowerShellLiteral(string value)
		{
			// Doubles every straight or typographic single quote, since PowerShell treats each of
			// them as a quote inside single-quoted strings; "O'Neil" becomes "O''Neil", and null
			// becomes an empty string.
			return Regex.Replace(value ?? string.Empty, "['\u2018\u2019\u201A\u201B]", "$0$0");
		}

		public AadDevice[] GetAllDevices(OrganizationO365Settings settings)
		{
			// No logging or catch here, so Graph errors reach the caller directly.
			IGraphApiClient graphApiClient = GetGraphApiClient(settings);
			return graphApiClient.GetAllDevices();
		}
		#endregion

		#region Azure Billing

		[Obsolete]
		public Guid? CreateCSPBillingUsageApplicationForTenant(OrganizationO365Settings o365Settings)
		{
			Log.WriteStart("CreateCSPBillingUsageApplicationForTenant");
			Runspace runspace = null;
			Guid? applicationId;
			try
			{
				// Checked before any runspace is opened, so a missing tenant fails without
				// connecting.
				if (o365Settings.TenantId == null)
				{
					throw new Exception("Tenant is not configured for Organization");
				}
				runspace = _azureRunspaceHelper.OpenRunspace();
				object[] errors;
				_azureRunspaceHelper.ConnectToAzure(runspace, o365Settings, PartnerUserName, PartnerPassword, out errors);
				if (errors.Length != 0)
				{
					throw new Exception(errors[0].ToString());
				}
				// The display name is the only key used to find an existing application, so any
				// application with this name is reused.
				string applicationName = "CSP-Billing-Usage-Application";
				Application application = GetBillingApplicationIfExists(runspace, applicationName);

				if (application == null)
				{
					Command command = new Command("New-AzureRmADApplication");
					command.Parameters.Add("DisplayName", applicationName);
					command.Parameters.Add("HomePage", "https://localhost");
					command.Parameters.Add("IdentifierUris", "https://localhost");
					// The billing secret from the organization settings becomes the application's
					// password credential.
					command.Parameters.Add("Password", o365Settings.OrganizationAzureSettings.BillingApplicationSecret);

					var result = _azureRunspaceHelper.ExecuteShellCommand(runspace, command, false, out errors);

					if (errors.Length != 0)
					{
						throw new Exception(errors[0].ToString());
					}

					// Only ApplicationId and ObjectId are read from the first output object; they
					// feed the service principal creation and any later rollback.
					application = ConvertToApplication(result.FirstOrDefault());
					command = new Command("New-AzureRmADServicePrincipal");
					command.Parameters.Add("ApplicationId", application.ApplicationId);
					_azureRunspaceHelper.ExecuteShellCommand(runspace, command, false, out errors);

					if (errors.Length != 0)
					{
						Exception ex = new Exception(errors[0].ToString());
						// Rolls back the just-created application so a retry starts from the
						// lookup again; errors from the deletion are ignored and the original
						// error is thrown.
						DeleteApplication(application.ObjectId, runspace, out errors);
						throw ex;
					}
				}

				// A pre-existing application also passes through these checks, so a rerun can
				// still add a missing role assignment.
				if (IsApplicationCreated(runspace, application.ApplicationId))
				{
					if (IsPrincipalCreated(runspace, application.ApplicationId))
					{
						if (!IsRoleAlreadyAssignedToApplication(runspace, applicationName))
						{
							AssignReaderRoleToApplication(application, runspace);
						}
					}
					else
					{
						// Reached only after the principal polling gave up; the application is
						// deleted even if it existed before this call.
						DeleteApplication(application.ObjectId, runspace, out errors);
						throw new Exception("New-AzureRmADServicePrincipal failed");
					}
					applicationId = application.ApplicationId;
				}
				else
				{
					throw new Exception("New-AzureRmADApplication failed");
				}
			}
			catch (Exception exception)
			{
				Log.WriteError(exception);
				throw;
			}
			finally
			{
				_azureRunspaceHelper.CloseRunspace(runspace);
				Log.WriteEnd("CreateCSPBillingUsageApplicationForTenant");
			}
			return applicationId;
		}

		private Application GetBillingApplicationIfExists(Runspace runspace, string applicationName)
		{
			// Lists every application without a filter and matches DisplayName locally; a listing
			// error is raised, not treated as absent.
			var command = new Command("Get-AzureRmADApplication");
			object[] errors;
			var applications = _azureRunspaceHelper.ExecuteShellCommand(runspace, command, false, out errors);
			if (errors.Length != 0)
			{
				throw new Exception(errors[0].ToString());
			}
			if (applications.All(p => (string)p.Properties["DisplayName"].Value != applicationName))
			{
				return null;
			}
			return ConvertToApplication(
					applications.FirstOrDefault(p =>
						(string)p.Properties["DisplayName"].Value == applicationName));
		}

		[Obsolete]
		private bool IsRoleAlreadyAssignedToApplication(Runspace runspace, string applicationName)
		{
			var resolveAssignReaderRoleToApplication = new Command("Get-AzureRmRoleAssignment");
			Exception exception = null;
			// Up to five attempts, each preceded by a 5 second wait, so a check takes 5 to 25
			// seconds; errors are retried, and after five failed attempts the last error is
			// thrown.
			for (var i = 0; i < 5; i++)
			{
				Thread.Sleep(1000 * 5);

				object[] errors;
				var applications = _azureRunspaceHelper.ExecuteShellCommand(runspace, resolveAssignReaderRoleToApplication, false, out errors);
				if (errors.Length != 0)
				{
					exception = new Exception(errors[0].ToString());
					Log.WriteInfo($"Get-AzureRmRoleAssignment in IsRoleAlreadyAssignedToApplication. Atemption {i + 1} failed");
					continue;
				}
				// Matches any role assignment whose DisplayName equals the application name,
				// regardless of role or scope.
				if (applications.All(p => (string)p.Properties["DisplayName"].Value != applicationName))
				{
					return false;
				}
				return true;
			}
			if (exception != null)
			{
				throw exception;
			}
			return false;
		}

		[Obsolete]
		private void AssignReaderRoleToApplication(Application application, Runspace runspace)
		{
			// Each attempt waits 5 seconds before running, giving five tries; the first run
			// without errors returns at once.
			var i = 0;
			Exception exception;
			var command = new Command("New-AzureRmRoleAssignment");
			command.Parameters.Add("RoleDefinitionName", "Reader");
			command.Parameters.Add("ServicePrincipalName", application.ApplicationId.ToString());
			do
			{
				Thread.Sleep(1000 * 5);
				object[] errors;
				_azureRunspaceHelper.ExecuteShellCommand(runspace, command, false, out errors);

				if (errors.Length == 0)
				{
					return;
				}

				exception = new Exception(errors[0].ToString());
				Log.WriteInfo($"Get-AzureRmRoleAssignment in AssignReaderRoleToApplication. Atemption {i + 1} failed");
				i++;
			}
			while (i < 5);
			object[] errors2;
			// After the fifth failure the application is removed, with deletion errors discarded,
			// and the last assignment error is thrown.
			DeleteApplication(application.ObjectId, runspace, out errors2);
			throw exception;
		}

		[Obsolete]
		private bool IsApplicationCreated(Runspace runspace, Guid applicationId)
		{
			// Polls for the new application because it may not be listed right away: up to five
			// listings with 5 seconds between misses, about 20 seconds of waiting before returning
			// false; a listing error is thrown immediately, without a retry.
			var i = 0;
			var resolveNewADApplication = new Command("Get-AzureRmADApplication");
			do
			{
				object[] errors;
				var applications = _azureRunspaceHelper.ExecuteShellCommand(runspace, resolveNewADApplication, false, out errors);
				if (errors.Length != 0)
				{
					throw new Exception(errors[0].ToString());
				}
				// The property value is cast directly to Guid, so each listed object must carry
				// ApplicationId as a Guid.
				if (applications.Any(p => (Guid)p.Properties["ApplicationId"].Value == applicationId))
				{
					return true;
				}
				Log.WriteInfo($"IsApplicationCreated. Atemption {i + 1} failed");
				Thread.Sleep(1000 * 5);
				i++;
			}
			while (i < 5);
			return false;
		}

		[Obsolete]
		private bool IsPrincipalCreated(Runspace runspace, Guid applicationId)
		{
			// Same polling pattern as IsApplicationCreated, matching service principals by
			// ApplicationId instead.
			var i = 0;
			var resolveNewServicePrincipal = new Command("Get-AzureRmADServicePrincipal");
			do
			{
				object[] errors;
				var servicePrincipals = _azureRunspaceHelper.ExecuteShellCommand(runspace, resolveNewServicePrincipal, false, out errors);
				if (errors.Length != 0)
				{
					throw new Exception(errors[0].ToString());
				}
				if (servicePrincipals.Any(p => (Guid)p.Properties["ApplicationId"].Value == applicationId))
				{
					return true;
				}
				Log.WriteInfo($"IsPrincipalCreated. Atemption {i + 1} failed");
				Thread.Sleep(1000 * 5);
				i++;
			}
			while (i < 5);
			return false;
		}

		[Obsolete]
		private void DeleteApplication(Guid objectId, Runspace runspace, out object[] errors)
		{
			var command = new Command("Remove-AzureRmADApplication");
			command.Parameters.Add("ObjectId", objectId);
			// Force suppresses the confirmation prompt, which a non-interactive runspace could not
			// answer; errors go back through the out array so each caller decides whether to check
			// them.
			command.Parameters.Add("Force", true);
			_azureRunspaceHelper.ExecuteShellCommand(runspace, command, false, out errors);
		}

		private Application ConvertToApplication(PSObject psObject)
		{
			return new Application
			{
				ApplicationId = (Guid)_azureRunspaceHelper.GetPSObjectProperty(psObject, "ApplicationId"),
				ObjectId = (Guid)_azureRunspaceHelper.GetPSObjectProperty(psObject, "ObjectId")
			};
		}

		/// <summary>
		/// Fills only ObjectId, UserPrincipalName and DisplayName; all other User properties keep
		/// their defaults.
		/// </summary>
		private IUser ConvertToUserWithIncompleteInfo(PSObject psObject)
		{
			return new User
			{
				ObjectId = _azureRunspaceHelper.GetPSObjectProperty(psObject, "ObjectId").ToString(),
				UserPrincipalName = _azureRunspaceHelper.GetPSObjectProperty(psObject, "UserPrincipalName").ToString(),
				DisplayName = _azureRunspaceHelper.GetPSObjectProperty(psObject, "DisplayName").ToString(),
			};
		}

		[Obsolete]
		public BoolResult AssignSubscriptionsContributorRoleToTenantAdmin(OrganizationO365Settings o365Settings)
		{
			Log.WriteStart("AssignSubscriptionsContributorRoleToTenantAdmin");
			Runspace runspace = null;
			// The result is only ever returned as successful; every failure leaves by an exception
			// instead.
			BoolResult result = new BoolResult
			{
				IsSuccess = true
			};
			try
			{

				runspace = _azureRunspaceHelper.OpenRunspace();
				object[] errors;
				_azureRunspaceHelper.ConnectToAzure(runspace, o365Settings, PartnerUserName, PartnerPassword, out errors);
				if (errors.Length != 0)
				{
					throw new Exception(errors[0].ToString());
				}

				// Skips the assignment when the admin already appears in any role assignment; the
				// check looks at the sign-in name only.
				if (!IsRoleAlreadyAssignedToAdmin(runspace, o365Settings.Username))
				{
					var command = new Command("New-AzureRmRoleAssignment");
					command.Parameters.Add("SignInName", o365Settings.Username);
					command.Parameters.Add("RoleDefinitionName", "Contributor");
					// The scope is built from the settings' subscription ID, so a subscription ID
					// "sub-1" gives "/subscriptions/sub-1".
					command.Parameters.Add("Scope", "/subscriptions/" + o365Settings.OrganizationAzureSettings.SubscriptionId);
					_azureRunspaceHelper.ExecuteShellCommand(runspace, command, false, out errors);

					if (errors.Length != 0)
					{
						throw new Exception(errors[0].ToString());
					}
				}
			}
			catch (Exception exception)
			{
				Log.WriteError(exception);
				throw;
			}
			finally
			{
				_azureRunspaceHelper.CloseRunspace(runspace);
				Log.WriteEnd("AssignSubscriptionsContributorRoleToTenantAdmin");
			}
			return result;
		}

		[Obsolete]
		private bool IsRoleAlreadyAssignedToAdmin(Runspace runspace, string userName)
		{
			var command = new Command("Get-AzureRmRoleAssignment");
			object[] errors;
			var applications = _azureRunspaceHelper.ExecuteShellCommand(runspace, command, false, out errors);
			if (errors.Length != 0)
			{
				throw new Exception(errors[0].ToString());
			}
			if (applications.All(p => (string)p.Properties["SignInName"].Value != userName))
			{
				return false;
			}
			return true;
		}

		[Obsolete]
		public BoolResult RemoveCSPBillingUsageApplicationFromTenant(OrganizationO365Settings o365Settings)
		{
			Log.WriteStart("CreateCSPBillingUsageApplicationForTenant");
			Runspace runspace = null;
			BoolResult result = new BoolResult
			{
				IsSuccess = true
			};
			// With no recorded billing application there is nothing to remove, so success is
			// returned without opening a runspace.
			if (o365Settings.OrganizationAzureSettings?.BillingApplicationId == null)
			{
				return result;
			}
			try
			{
				runspace = _azureRunspaceHelper.OpenRunspace();
				object[] errors;
				_azureRunspaceHelper.ConnectToAzure(runspace, o365Settings, PartnerUserName, PartnerPassword, out errors);
				// The stored ID is parsed as a GUID, so a malformed value throws FormatException
				// inside the try and is logged and rethrown.
				Guid billingApplicationId = new Guid(o365Settings.OrganizationAzureSettings.BillingApplicationId);
				Command command = new Command("Get-AzureRmADApplication");
				// The errors array is filled by the command itself, so checking it after
				// FirstOrDefault still reflects the listing; an application no longer present
				// counts as already removed.
				PSObject adApplication = _azureRunspaceHelper.ExecuteShellCommand(runspace, command, false, out errors).FirstOrDefault(p =>
						(Guid)p.Properties["ApplicationId"].Value == billingApplicationId);
				if (errors.Length != 0)
				{
					throw new Exception(errors[0].ToString());
				}
				if (adApplication == null)
				{
					return result;
				}
				Application application = ConvertToApplication(adApplication);
				// Deletion uses the ObjectId from the listing, not the application ID stored in
				// the settings.
				DeleteApplication(application.ObjectId, runspace, out errors);
				if (errors.Length != 0)
				{
					throw new Exception(errors[0].ToString());
				}
			}
			catch (Exception exception)
			{
				Log.WriteError(exception);
				throw;
			}
			finally
			{
				_azureRunspaceHelper.CloseRunspace(runspace);
				Log.WriteEnd("CreateCSPBillingUsageApplicationForTenant");
			}
			return result;
		}

		public RateCard GetAzureRateCard(string currency, string region)
		{
			Log.WriteStart("GetAzureRateCard, Currency: " + currency + ", Region: " + region);
			try
			{
				// Thin logging wrapper: the Partner Center client does the lookup, errors are
				// logged and rethrown, and the end is logged on every path.
				return _partnerCenterApiClient.Value.GetAzureRateCard(currency, region);
			}
			catch (Exception exception)
			{
				Log.WriteError(exception);
				throw;
			}
			finally
			{
				Log.WriteEnd("GetAzureRateCard");
			}
		}

		public UtilizationRecord[] GetAzureUtilizationRecords(string customerId, string subscriptionId,
			DateTime startTimeUtc, DateTime endTimeUtc, UtilizationGranularity granularity = UtilizationGranularity.Daily)
		{
			Log.WriteStart($"GetAzureUtilizationRecords, customerId: {customerId}, startTime: {startTimeUtc} endTime: {endTimeUtc}");
			try
			{
				// Granularity defaults to daily; the client's sequence is materialised with
				// ToArray before the finally block writes the end log.
				return _partnerCenterApiClient.Value.GetAzureUtilizationRecords(customerId, subscriptionId, startTimeUtc, endTimeUtc, granularity).ToArray();
			}
			catch (Exception exception)
			{
				Log.WriteError(exception);
				throw;
			}
			finally
			{
				Log.WriteEnd("GetAzureUtilizationRecords");
			}
		}

		public string[] GetAzurePlanSubscriptions(string customerId, string subscriptionId)
		{
			// Returns only the entitlement IDs, with no logging or catch, so client errors reach
			// the caller unchanged.
			return PartnerCenterRestApiClientAzurePlan.Value.GetAzureEntitlements(customerId, subscriptionId).Select(entitlement => entitlement.Id).ToArray();
		}

		public UtilizationRecordAzurePlan[] GetAzurePlanUtilizationRecords(string customerId, string currency, AzurePlanInvoicePeriod period)
		{
			Log.WriteStart($"GetAzurePlanUtilizationRecords, customerId: {customerId}, currency: {currency} AzurePlanInvoicePeriod: {period}");
			try
			{
				// Daily rated usage for the given currency and invoice period, copied to an array
				// so enumeration finishes inside the try.
				return _partnerCenterApiClient.Value.GetDailyRatedUsages(customerId, currency, period).ToArray();
			}
			catch (Exception exception)
			{
				Log.WriteError(exception);
				throw;
			}
			finally
			{
				Log.WriteEnd("GetAzureUtilizationRecords");
			}
		}

		#endregion
	}
}
