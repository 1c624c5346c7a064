/*
 * Connects the organization records of the enterprise server to an Office 365 tenant for password
 * policy, domains and group membership. Most methods take the same path: open a task through
 * TaskManager, load the organization by item id, resolve the online-services provider from the
 * organization's package, load the tenant settings, call the provider, and write the outcome back
 * through DataProvider. Result-returning methods record failures as errors on a ResultObject and
 * pass that object to CompleteResultTask only when it is not successful. Lookup methods log the
 * exception and return null instead. SyncOrgDomainsWithO365Domains and ChangeO365DomainType call
 * those lookups, so a nested task runs while the outer one is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.Providers.DNS;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.EnterpriseServer
{
	public partial class MicrosoftOnlineServicesController
	{
		/// <summary>
		/// Pushes one password policy to the tenant in two passes: first the never-expire flag for
		/// each tenant user who is not a general tenant admin, then the policy for each Office 365
		/// domain of the organization. An exception in either pass ends both loops and is recorded
		/// on the returned result, and changes already made stay in place.
		/// </summary>
		public static ResultObject SetO365PasswordPolicy(int itemId, OrganizationPasswordSettings pswSettings)
		{
			// The task is opened before the try block, so the finally block can close it even when
			// the organization lookup throws.
			ResultObject resultObject = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SET_O365_PASSWORD_POLICY");
			try
			{
				Organization organization = OrganizationController.GetOrganization(itemId);
				if (organization == null)
				{
					resultObject.IsSuccess = false;
					resultObject.AddError("", new NullReferenceException("Organization not found"));
				}
				else
				{
					MicrosoftOnlineServices microsoftOnlineServices = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId), 0);
					OrganizationO365Settings organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
					// The stored tenant password is encrypted. It is decrypted inside the loaded
					// settings object before that object is handed to every provider call below.
					organizationO365Settings.Password = CryptoUtils.Decrypt(organizationO365Settings.Password);
					foreach (OrganizationUser current in OrganizationController.GetOrganizationO365Users(itemId))
					{
						if (!MicrosoftOnlineServicesController.IsGeneralTenantAdmin(current.UserPrincipalName))
						{
							// A MaxPasswordAge of zero means passwords never expire: an age of 0
							// passes true here, and an age of 90 passes false.
							microsoftOnlineServices.SetO365UserPasswordNeverExpire(current.UserPrincipalName, organizationO365Settings, pswSettings.MaxPasswordAge == 0);
						}
					}
					foreach (OrganizationDomainName current2 in OrganizationController.GetOrganizationO365Domains(itemId))
					{
						microsoftOnlineServices.SetO365PasswordPolicy(current2.DomainName, organizationO365Settings, pswSettings);
					}
				}
			}
			catch (Exception ex)
			{
				resultObject.AddError("MICROSOFT_ONLINE_SERVICES_SET_O365_PASSWORD_POLICY", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
				if (!resultObject.IsSuccess)
				{
					TaskManager.CompleteResultTask(resultObject);
				}
				else
				{
					TaskManager.CompleteResultTask();
				}
			}
			return resultObject;
		}

		/// <summary>
		/// Registers an organization domain with the tenant, subject to the package quota for
		/// Office 365 domains. It then stores the authentication type and verification status that
		/// the provider reports for the domain.
		/// </summary>
		public static O365DomainInfoResult AddO365Domain(int itemId, int domainId)
		{
			O365DomainInfoResult o365DomainInfoResult = TaskManager.StartResultTask<O365DomainInfoResult>("MICROSOFT_ONLINE_SERVICES", "ADD_O365_DOMAIN");
			try
			{
				Organization organization = OrganizationController.GetOrganization(itemId);
				if (organization == null)
				{
					o365DomainInfoResult.IsSuccess = false;
					o365DomainInfoResult.AddError("", new NullReferenceException("Organization not found"));
				}
				else
				{
					int mosServiceId = MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId);
					QuotaValueInfo packageQuota = PackageController.GetPackageQuota(organization.PackageId, "Mos.Office365Domains");
					// When the quota is used up, the domain is never sent to the provider, and the
					// error is added to the task's own result object.
					if (packageQuota.QuotaExhausted)
					{
						o365DomainInfoResult.AddError("Office 365 domains quota has been reached", null);
					}
					else
					{
						OrganizationDomainName organizationDomain = OrganizationController.GetOrganizationDomain(itemId, domainId);
						OrganizationO365Settings organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
						// The provider's result replaces the task's result object. Its Value,
						// errors and success flag are therefore what the finally block and the
						// caller see.
						o365DomainInfoResult = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId, 0).AddO365Domain(organizationO365Settings, organizationDomain.DomainName);
						if (o365DomainInfoResult.IsSuccess)
						{
							O365DomainInfo value = o365DomainInfoResult.Value;
							// The local record takes the provider's Authentication and Status
							// values, so a domain that was added but is not yet verified is stored
							// as unverified.
							DataProvider.UpdateDomainMosSettings(itemId, organizationDomain.DomainId, value.Authentication, value.Status);
						}
					}
				}
			}
			catch (Exception ex)
			{
				o365DomainInfoResult.AddError("MICROSOFT_ONLINE_SERVICES_ADD_O365_DOMAIN", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
				if (!o365DomainInfoResult.IsSuccess)
				{
					TaskManager.CompleteResultTask(o365DomainInfoResult);
				}
				else
				{
					TaskManager.CompleteResultTask();
				}
			}
			return o365DomainInfoResult;
		}

		/// <summary>
		/// Stores a new domain type locally without asking the provider to change it. Mailbox
		/// address synchronization runs only when the new type is Federated.
		/// </summary>
		public static ResultObject ChangeO365DomainType(int itemId, int domainId, MosDomainTypes type)
		{
			ResultObject resultObject = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "CHANGE_O365_DOMAIN_TYPE");
			try
			{
				OrganizationDomainName organizationDomain = OrganizationController.GetOrganizationDomain(itemId, domainId);
				if (OrganizationController.GetOrganization(itemId) == null)
				{
					resultObject.IsSuccess = false;
					resultObject.AddError("", new NullReferenceException("Organization not found"));
				}
				else
				{
					// The verified flag can only move from false to true here. A domain already
					// marked verified stays verified; otherwise the tenant's current status is
					// used. A null answer from GetO365Domain, which that method also returns when
					// its lookup fails, counts as unverified.
					DataProvider.UpdateDomainMosSettings(itemId, organizationDomain.DomainId, type, organizationDomain.MosIsVerified || ((MicrosoftOnlineServicesController.GetO365Domain(itemId, domainId) != null) ? MicrosoftOnlineServicesController.GetO365Domain(itemId, domainId).Status : false));
					if (type == MosDomainTypes.Federated)
					{
						Singleton<Office365SyncController>.Inst.SynchronizeMailboxEmailAddresses(itemId, 0, null);
					}
				}
			}
			catch (Exception ex)
			{
				resultObject.AddError("MICROSOFT_ONLINE_SERVICES_CHANGE_O365_DOMAIN_TYPE", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
				if (!resultObject.IsSuccess)
				{
					TaskManager.CompleteResultTask(resultObject);
				}
				else
				{
					TaskManager.CompleteResultTask();
				}
			}
			return resultObject;
		}

		/// <summary>
		/// Removes a domain from the tenant. Only when the provider reports success is the local
		/// record reset to type None and unverified.
		/// </summary>
		public static ResultObject RemoveO365Domain(int itemId, int domainId)
		{
			ResultObject resultObject = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "REMOVE_O365_DOMAIN");
			try
			{
				OrganizationDomainName organizationDomain = OrganizationController.GetOrganizationDomain(itemId, domainId);
				Organization organization = OrganizationController.GetOrganization(itemId);
				if (organization == null)
				{
					resultObject.IsSuccess = false;
					resultObject.AddError("", new NullReferenceException("Organization not found"));
				}
				else
				{
					int mosServiceId = MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId);
					OrganizationO365Settings organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
					// As in AddO365Domain, the provider's result becomes the returned object and
					// decides how the task is completed.
					resultObject = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId, 0).RemoveO365Domain(organizationO365Settings, organizationDomain.DomainName);
					if (resultObject.IsSuccess)
					{
						// The reset happens only after the tenant confirms the removal, so a
						// failed removal leaves the local settings as they were.
						DataProvider.UpdateDomainMosSettings(itemId, organizationDomain.DomainId, MosDomainTypes.None, false);
					}
				}
			}
			catch (Exception ex)
			{
				resultObject.AddError("MICROSOFT_ONLINE_SERVICES_REMOVE_O365_DOMAIN", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
				if (!resultObject.IsSuccess)
				{
					TaskManager.CompleteResultTask(resultObject);
				}
				else
				{
					TaskManager.CompleteResultTask();
				}
			}
			return resultObject;
		}

		/// <summary>
		/// Reads one domain's state from the tenant. A missing organization throws only to reach
		/// this method's own catch block, which logs the error and lets the method return null.
		/// </summary>
		public static O365DomainInfo GetO365Domain(int itemId, int domainId)
		{
			TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_O365_DOMAIN");
			O365DomainInfo result;
			try
			{
				ServiceProviderItem serviceProviderItem = OrganizationController.GetOrganization(itemId);
				if (serviceProviderItem == null)
				{
					throw new NullReferenceException("Organization not found");
				}
				OrganizationDomainName organizationDomain = OrganizationController.GetOrganizationDomain(itemId, domainId);
				OrganizationO365Settings organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
				// The return inside the try block still runs the finally block, so the task is
				// closed on success as well as on failure.
				result = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(MicrosoftOnlineServicesController.GetMosServiceId(serviceProviderItem.PackageId), 0).GetO365Domain(organizationO365Settings, organizationDomain.DomainName);
				return result;
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
			// Reached only after an exception. Null is the failure signal that the callers in this
			// class test for.
			result = null;
			return result;
		}

		/// <summary>
		/// Lists every domain the tenant holds, whether or not the organization has a local record
		/// for it, and copies them into a List. It returns null after logging when any step throws.
		/// </summary>
		public static List<O365DomainInfo> GetO365AllTenantDomains(int itemId)
		{
			TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_ALL_O365_DOMAINs");
			List<O365DomainInfo> result;
			try
			{
				ServiceProviderItem serviceProviderItem = OrganizationController.GetOrganization(itemId);
				if (serviceProviderItem == null)
				{
					throw new NullReferenceException("Organization not found");
				}
				OrganizationO365Settings organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
				int mosServiceId = MicrosoftOnlineServicesController.GetMosServiceId(serviceProviderItem.PackageId);
				result = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId, 0).GetO365AllTenantDomains(organizationO365Settings).ToList<O365DomainInfo>();
				return result;
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Returns the DNS records the tenant expects for a domain, sorted by record type. A domain
		/// whose local type is None is rejected before the organization is loaded, so such a domain
		/// never reaches the provider.
		/// </summary>
		public static List<DnsRecord> GetO365DomainDnsRecords(int itemId, int domainId)
		{
			TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_O365_DOMAIN_DNS_RECORDS");
			List<DnsRecord> result;
			try
			{
				OrganizationDomainName organizationDomain = OrganizationController.GetOrganizationDomain(itemId, domainId);
				if (organizationDomain.MosDomainType == MosDomainTypes.None)
				{
					throw new Exception("Domain is not Office 365 domain");
				}
				ServiceProviderItem serviceProviderItem = OrganizationController.GetOrganization(itemId);
				if (serviceProviderItem == null)
				{
					throw new NullReferenceException("Organization not found");
				}
				OrganizationO365Settings organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
				MicrosoftOnlineServices microsoftOnlineServices = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(MicrosoftOnlineServicesController.GetMosServiceId(serviceProviderItem.PackageId), 0);
				// The domain name is written to the task log before the provider call, so a
				// failure can be traced to the domain that caused it.
				TaskManager.Write(organizationDomain.DomainName, new string[0]);
				// OrderBy is a stable sort, so records of the same type keep the order in which
				// the provider returned them.
				result = (from x in microsoftOnlineServices.GetO365DomainDnsRecords(organizationDomain.DomainName, organizationO365Settings)
				orderby x.RecordType
				select x).ToList<DnsRecord>();
				return result;
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Fetches the verification value the tenant wants published for a domain. It applies the
		/// same None check and returns null on failure, as GetO365DomainDnsRecords does.
		/// </summary>
		public static O365DomainVerificationDns GetO365DomainVerificationDns(int itemId, int domainId)
		{
			TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_O365_DOMAIN_VERIFICATION_DNS");
			O365DomainVerificationDns result;
			try
			{
				OrganizationDomainName organizationDomain = OrganizationController.GetOrganizationDomain(itemId, domainId);
				if (organizationDomain.MosDomainType == MosDomainTypes.None)
				{
					throw new Exception("Domain is not Office 365 domain");
				}
				ServiceProviderItem serviceProviderItem = OrganizationController.GetOrganization(itemId);
				if (serviceProviderItem == null)
				{
					throw new NullReferenceException("Organization not found");
				}
				OrganizationO365Settings organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
				result = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(MicrosoftOnlineServicesController.GetMosServiceId(serviceProviderItem.PackageId), 0).GetO365DomainVerificationDns(organizationO365Settings, organizationDomain.DomainName);
				return result;
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Asks the tenant to verify a domain whose records the caller has already published. Only
		/// when the provider succeeds is the domain marked verified locally.
		/// </summary>
		public static ResultObject VerifyO365Domain(int itemId, int domainId)
		{
			ResultObject resultObject = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "VERIFY_O365_DOMAIN");
			try
			{
				OrganizationDomainName organizationDomain = OrganizationController.GetOrganizationDomain(itemId, domainId);
				Organization organization = OrganizationController.GetOrganization(itemId);
				if (organization == null)
				{
					resultObject.IsSuccess = false;
					resultObject.AddError("", new NullReferenceException("Organization not found"));
				}
				else
				{
					int mosServiceId = MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId);
					OrganizationO365Settings organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
					resultObject = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId, 0).VerifyO365Domain(organizationO365Settings, organizationDomain.DomainName);
					if (resultObject.IsSuccess)
					{
						// The stored MosDomainType is written back unchanged; only the verified
						// flag changes.
						DataProvider.UpdateDomainMosSettings(itemId, domainId, organizationDomain.MosDomainType, true);
					}
				}
			}
			catch (Exception ex)
			{
				resultObject.AddError("MICROSOFT_ONLINE_SERVICES_VERIFY_O365_DOMAIN", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
				if (!resultObject.IsSuccess)
				{
					TaskManager.CompleteResultTask(resultObject);
				}
				else
				{
					TaskManager.CompleteResultTask();
				}
			}
			return resultObject;
		}

		/// <summary>
		/// Verifies a domain by writing the tenant's verification value into the hosted DNS zone
		/// and then reading the tenant status back. The steps run in this order: check that the
		/// package is active, load the zone item, replace the old verification records, wait one
		/// second, and query the status.
		/// </summary>
		public static ResultObject AutoVerifyO365Domain(int itemId, int domainId)
		{
			ResultObject resultObject = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "AUTO_VERIFY_O365_DOMAIN");
			try
			{
				OrganizationDomainName organizationDomain = OrganizationController.GetOrganizationDomain(itemId, domainId);
				DomainInfo domain = ServerController.GetDomain(domainId, true);
				// A negative CheckPackage result stops the method before the DNS zone is touched.
				// The package checked is the one the domain belongs to, not the organization's
				// package.
				if (SecurityContext.CheckPackage(domain.PackageId, DemandPackage.NoState) < 0)
				{
					resultObject.AddError("Package is not active", null);
				}
				else
				{
					TaskManager.Write("Getting DNS zone items", new string[0]);
					// Casting a null package item to DnsZone yields null, which the next check
					// reports as an error. An item of another type throws, and the catch block
					// records that.
					DnsZone packageItem = (DnsZone)PackageController.GetPackageItem(domain.ZoneItemId);
					if (packageItem == null)
					{
						TaskManager.Write("Zone item is null", new string[0]);
						resultObject.AddError("Unable to get domain dns zone", null);
					}
					else
					{
						Organization organization = OrganizationController.GetOrganization(itemId);
						if (organization == null)
						{
							resultObject.IsSuccess = false;
							resultObject.AddError("", new NullReferenceException("Organization not found"));
						}
						else
						{
							OrganizationO365Settings organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
							int mosServiceId = MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId);
							MicrosoftOnlineServices microsoftOnlineServices = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId, 0);
							O365DomainVerificationDns o365DomainVerificationDns = microsoftOnlineServices.GetO365DomainVerificationDns(organizationO365Settings, organizationDomain.DomainName);
							// Every zone record whose data starts with "MS=" is selected, whatever
							// its type, so all earlier verification values are removed. A retry
							// therefore replaces the old values instead of adding to them.
							IEnumerable<DnsRecord> enumerable = from x in ServerController.GetDnsZoneRecords(organizationDomain.DomainId)
							where x.RecordData.StartsWith("MS=")
							select x;
							TaskManager.Write("Deleting DNS zone items", new string[0]);
							foreach (DnsRecord current in enumerable)
							{
								ServerController.DeleteDnsZoneRecord(organizationDomain.DomainId, current.RecordName, current.RecordType, current.RecordData);
							}
							if (o365DomainVerificationDns != null)
							{
								TaskManager.Write("Verification DNS is null", new string[0]);
								// The TXT record goes on the zone apex "@", and the "MS=" prefix
								// is added here. When the tenant returns no verification value,
								// the old records stay deleted and no new one is added.
								ServerController.AddDnsZoneRecord(organizationDomain.DomainId, "@", DnsRecordType.TXT, "MS=" + o365DomainVerificationDns.Value, 0, 0, 0, 0, 0, null);
							}
							// A fixed one-second pause comes before the status query. If the new
							// record is not yet visible to the tenant, the check fails, and the
							// error below asks the user to allow for a delay.
							System.Threading.Thread.Sleep(1000);
							O365DomainInfo o365Domain = microsoftOnlineServices.GetO365Domain(organizationO365Settings, organizationDomain.DomainName);
							// Only a non-null domain whose Status is true counts as verified; a
							// null answer and a false status both produce the error.
							if (o365Domain != null && o365Domain.Status)
							{
								TaskManager.Write("Updating status", new string[0]);
								DataProvider.UpdateDomainMosSettings(itemId, domainId, organizationDomain.MosDomainType, true);
							}
							else
							{
								resultObject.AddError("Domain verification failed.  The requested CNAME record was not found.  If you have recently updated your DNS settings for this domain, note that there may be a delay before this can be verified.", null);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				resultObject.AddError("MICROSOFT_ONLINE_SERVICES_AUTO_VERIFY_O365_DOMAIN", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
				if (!resultObject.IsSuccess)
				{
					TaskManager.CompleteResultTask(resultObject);
				}
				else
				{
					TaskManager.CompleteResultTask();
				}
			}
			return resultObject;
		}

		/// <summary>
		/// Copies the authentication type and verification status from the tenant onto the
		/// organization's local domains, matching them by name.
		/// </summary>
		public static ResultObject SyncOrgDomainsWithO365Domains(int itemId)
		{
			ResultObject resultObject = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SYNC_WITH_O365_DOMAIN");
			try
			{
				Organization organization = OrganizationController.GetOrganization(itemId);
				if (organization == null)
				{
					resultObject.IsSuccess = false;
					resultObject.AddError("", new NullReferenceException("Organization not found"));
				}
				else
				{
					// GetO365AllTenantDomains returns null when its own lookup fails. The foreach
					// then throws a NullReferenceException, which the catch block below records as
					// a sync error.
					List<O365DomainInfo> o365AllTenantDomains = MicrosoftOnlineServicesController.GetO365AllTenantDomains(itemId);
					List<OrganizationDomainName> organizationDomains = OrganizationController.GetOrganizationDomains(itemId, true);
					foreach (O365DomainInfo o365Domain in o365AllTenantDomains)
					{
						// Names are compared with ==, which is an ordinal, case-sensitive match,
						// so "Example.com" and "example.com" do not pair. Tenant domains without a
						// local match are skipped, and local domains the tenant lacks are left
						// unchanged.
						OrganizationDomainName organizationDomainName = organizationDomains.FirstOrDefault((OrganizationDomainName x) => x.DomainName == o365Domain.Name);
						if (organizationDomainName != null)
						{
							DataProvider.UpdateDomainMosSettings(itemId, organizationDomainName.DomainId, o365Domain.Authentication, o365Domain.Status);
						}
					}
				}
			}
			catch (Exception ex)
			{
				resultObject.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_WITH_O365_DOMAIN", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
				if (!resultObject.IsSuccess)
				{
					TaskManager.CompleteResultTask(resultObject);
				}
				else
				{
					TaskManager.CompleteResultTask();
				}
			}
			return resultObject;
		}

		/// <summary>
		/// Resolves the group by account name and delegates to the id overload only for an Office
		/// 365 group. Otherwise it returns an error result without opening a task.
		/// </summary>
		public static ResultObject RemoveUserFromGroup(int itemId, string groupAccountName, int accountId)
		{
			OrganizationUser accountByAccountName = OrganizationController.GetAccountByAccountName(itemId, groupAccountName);
			ResultObject result;
			if (accountByAccountName != null && accountByAccountName.IsO365Account)
			{
				result = MicrosoftOnlineServicesController.RemoveUserFromGroup(itemId, accountByAccountName.AccountId, accountId);
			}
			else
			{
				ResultObject resultObject = new ResultObject();
				resultObject.AddError("Group is not o365 group", null);
				result = resultObject;
			}
			return result;
		}

		/// <summary>
		/// Removes one account from a tenant group. The group settings and the member account are
		/// loaded by id and passed to the provider with the tenant settings; no local record is
		/// changed here.
		/// </summary>
		public static ResultObject RemoveUserFromGroup(int itemId, int groupAccountId, int accountId)
		{
			ResultObject resultObject = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "REMOVE_USER_FROM_GROUP");
			try
			{
				Organization organization = OrganizationController.GetOrganization(itemId);
				if (organization == null)
				{
					resultObject.IsSuccess = false;
					resultObject.AddError("", new NullReferenceException("Organization not found"));
				}
				else
				{
					OrganizationSecurityGroup securityGroupGeneralSettings = OrganizationController.GetSecurityGroupGeneralSettings(itemId, groupAccountId, false, true);
					ExchangeAccount account = ExchangeServerController.GetAccount(itemId, accountId, true);
					int mosServiceId = MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId);
					OrganizationO365Settings organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
					MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId, 0).RemoveUserFromO365Group(organizationO365Settings, securityGroupGeneralSettings, account);
				}
			}
			catch (Exception ex)
			{
				resultObject.AddError("MICROSOFT_ONLINE_SERVICES_REMOVE_USER_FROM_GROUP", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
				if (!resultObject.IsSuccess)
				{
					TaskManager.CompleteResultTask(resultObject);
				}
				else
				{
					TaskManager.CompleteResultTask();
				}
			}
			return resultObject;
		}

		/// <summary>
		/// Applies the same check as the name-based RemoveUserFromGroup: a missing group or a group
		/// that is not Office 365 yields an error result and no task.
		/// </summary>
		public static ResultObject AddUserToGroup(int itemId, string groupAccountName, int accountId)
		{
			OrganizationUser accountByAccountName = OrganizationController.GetAccountByAccountName(itemId, groupAccountName);
			ResultObject result;
			if (accountByAccountName != null && accountByAccountName.IsO365Account)
			{
				result = MicrosoftOnlineServicesController.AddUserToGroup(itemId, accountByAccountName.AccountId, accountId);
			}
			else
			{
				ResultObject resultObject = new ResultObject();
				resultObject.AddError("Group is not o365 group", null);
				result = resultObject;
			}
			return result;
		}

		/// <summary>
		/// Adds one account to a tenant group through the provider, using the same lookups as
		/// RemoveUserFromGroup. The local group record is not changed here.
		/// </summary>
		public static ResultObject AddUserToGroup(int itemId, int groupAccountId, int accountId)
		{
			ResultObject resultObject = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "ADD_USER_TO_GROUP");
			try
			{
				Organization organization = OrganizationController.GetOrganization(itemId);
				if (organization == null)
				{
					resultObject.IsSuccess = false;
					resultObject.AddError("", new NullReferenceException("Organization not found"));
				}
				else
				{
					OrganizationSecurityGroup securityGroupGeneralSettings = OrganizationController.GetSecurityGroupGeneralSettings(itemId, groupAccountId, false, true);
					ExchangeAccount account = ExchangeServerController.GetAccount(itemId, accountId, true);
					int mosServiceId = MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId);
					OrganizationO365Settings organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
					MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId, 0).AddUserToO365Group(organizationO365Settings, securityGroupGeneralSettings, account);
				}
			}
			catch (Exception ex)
			{
				resultObject.AddError("MICROSOFT_ONLINE_SERVICES_ADD_USER_TO_GROUP", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
				if (!resultObject.IsSuccess)
				{
					TaskManager.CompleteResultTask(resultObject);
				}
				else
				{
					TaskManager.CompleteResultTask();
				}
			}
			return resultObject;
		}

		/// <summary>
		/// Pushes a security group and its Office 365 members to the tenant, or only checks it when
		/// onlyChecking is set, and then records the group's tenant state locally. usersToDelete is
		/// converted to an array; a null list throws inside the try block and is reported as an
		/// error.
		/// </summary>
		public static ResultObject SyncGroupWithO365(int itemId, int accountId, List<ExchangeAccount> usersToDelete, bool onlyChecking = false)
		{
			ResultObject resultObject = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SYNC_GROUP_WITH_O365");
			try
			{
				Organization organization = OrganizationController.GetOrganization(itemId);
				if (organization == null)
				{
					resultObject.IsSuccess = false;
					resultObject.AddError("", new NullReferenceException("Organization not found"));
				}
				else
				{
					OrganizationStatisticsSelectively organizationStatisticsSelectively = OrganizationController.OrganizationStatisticsSelectively(itemId, true, false, false);
					// Any allocation of -1 or below skips the quota check. Otherwise the current
					// group count is compared with the allocation: with 5 allocated and 5
					// existing, the sync is refused.
					if ((organizationStatisticsSelectively.AllocatedO365Groups > -1) && (organizationStatisticsSelectively.O365Groups >= organizationStatisticsSelectively.AllocatedO365Groups))
					{
						// A new result object replaces the task's object. It carries the quota
						// error code with IsSuccess set to false, and no provider call is made.
						resultObject = new ResultObject
						{
							IsSuccess = false,
							ErrorCodes = { "RESOURCE_QUOTA_EXCEEDED" }
						};
					}
					else
					{
						OrganizationSecurityGroup securityGroupGeneralSettings = OrganizationController.GetSecurityGroupGeneralSettings(itemId, accountId, false, true);

						// Only members flagged as Office 365 accounts are sent to the provider;
						// the group's other members are left out of the sync.
						IEnumerable<ExchangeAccount> enumerable = securityGroupGeneralSettings.MembersAccounts.Where(x => x.IsO365Account);
						OrganizationO365Settings organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
						int mosServiceId = MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId);
						// Without a provider id, tenant settings or a tenant id, the method does
						// nothing more and returns the task's result unchanged.
						if (mosServiceId != 0 && organizationO365Settings != null)
						{
							if (organizationO365Settings.TenantId.HasValue)
							{
								MicrosoftOnlineServices microsoftOnlineServices = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId, 0);
								SyncGroupWithO365Result syncGroupWithO365Result = microsoftOnlineServices.SyncGroupWithO365(organizationO365Settings, securityGroupGeneralSettings, enumerable.ToArray<ExchangeAccount>(), usersToDelete.ToArray(), false, onlyChecking);
								// The provider's messages are passed on as info messages,
								// including in check-only runs.
								resultObject.InfoMessages.AddRange(syncGroupWithO365Result.ResultMessages);
								// The group is marked as Office 365 locally after every provider
								// call, check-only runs included.
								DataProvider.UpdateMosExchangeAccountSettings(itemId, accountId, true);
								// When the provider reports no AzureObjectId, the account's O365
								// status is set to true.
								if (syncGroupWithO365Result.AzureObjectId == null)
								{
									DataProvider.UpdateExchangeAccountO365Status(accountId, true);
								}
								// The stored AzureObjectId is overwritten only outside check-only
								// mode and only when the new value differs, and that includes a
								// null value returned by the provider.
								if (!onlyChecking && securityGroupGeneralSettings.AzureObjectId != syncGroupWithO365Result.AzureObjectId)
								{
									DataProvider.UpdateExchangeAccountAzureObjectId(accountId, syncGroupWithO365Result.AzureObjectId);
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				resultObject.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_GROUP_WITH_O365", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
				if (!resultObject.IsSuccess)
				{
					TaskManager.CompleteResultTask(resultObject);
				}
				else
				{
					TaskManager.CompleteResultTask();
				}
			}
			return resultObject;
		}
	}
}
