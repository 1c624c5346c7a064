/*
 * Runs one ConnectWise sync pass and collects one report item per organization, per package and
 * per risky sign-in organization. For each customer that has a ConnectWise company id, it walks
 * the customer's organizations and runs the enabled syncs for each one. The security syncs run
 * only when the organization has MOS settings. Contacts sync runs for every organization. It then
 * runs the domain record syncs for each of that customer's packages. Organizations gathered during
 * the customer loop are reused at the end for a multithreaded risky sign-in sync, which shares the
 * result list. VerifyConnectWiseSettings is a separate helper that loads and checks the global
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.Common;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
	public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
	{
		/// <summary>
		/// Builds report data in three phases: organizations per customer, then packages per
		/// customer, then risky sign-ins across all collected organizations.
		/// organizationServiceLevels is looked up by service level id to resolve each
		/// organization's level. One API client, built from the global settings, is shared by every
		/// phase.
		/// </summary>
		private List<ConnectWiseSyncTaskReportData> RunSyncProcess(UserInfo user, ConnectWiseSyncTaskInputDataModel inputData, ConnectWisePolicySettingsModel connectWiseSettings, IReadOnlyDictionary<int, OrganizationServiceLevel> organizationServiceLevels)
		{
			// Items are appended in processing order: a customer's organizations, then that
			// customer's packages, and the risky sign-in items last.
			var result = new List<ConnectWiseSyncTaskReportData>();

			// get Security Compliance policy settings
			var complianceSettings = _userController.Value.GetSecurityCompliancePolicySettingsInternal();

			// Built once from the global credentials and reused for every customer. Only the
			// ticket settings passed to each sync vary per organization.
			var connectWiseApiClient = new ConnectWiseApiClient(connectWiseSettings.ApiUrl, connectWiseSettings.CompanyId, connectWiseSettings.PublicKey, connectWiseSettings.PrivateKey, connectWiseSettings.ClientId, _userController);

			// Support levels and countries are loaded once here and passed to every contacts sync.
			var supportServiceLevels = _organizationController.Value.GetSupportServiceLevels();
			var countries = _countriesController.Value.GetAllCountries();

			// Materialized with ToArray so the count, the emptiness check and the loop all
			// enumerate the same set once.
			var customers = GetCustomersWithCompanyId(user.UserId, inputData.SelectedUserId).ToArray();

			_taskManager.Write($"Customers Count (with Company Id): {customers.Count()}.");

			// With no customers the method returns an empty list before any sync runs. This
			// includes the risky sign-in phase, which would have had no organizations anyway.
			if (!customers.Any())
			{
				_taskManager.Write("No customers which have ConnectWise Company Id setup.");
				return result;
			}

			// Get default DMARC Record Value from Security Compliance policy settings
			string dmarcRecordValue = _userController.Value.GetUserSettings(1, UserSettings.SECURITY_COMPLIANCE_POLICY)[UserSettings.SECURITY_COMPLIANCE_POLICY_DEFAULT_DMARC_RECORD_VALUE] ?? string.Empty;
			// Non-compliant DMARC sync needs two things: the input must not disable it, and a
			// non-blank default DMARC value must exist. For example, with the flag not disabled
			// and the value "   ", this is false and the warning below is written.
			bool syncDomainsWithNonCompliantDmarcRecord = !inputData.DisableSyncDomainsWithNonCompliantDmarcRecord && !string.IsNullOrWhiteSpace(dmarcRecordValue);

			// The warning is written only when the sync was requested but cannot run. An explicit
			// disable stays silent.
			if (!inputData.DisableSyncDomainsWithNonCompliantDmarcRecord && string.IsNullOrWhiteSpace(dmarcRecordValue))
			{
				_taskManager.WriteWarning($"Default DMARC Record Value is not set in the Security Compliance Policy. Non-Compliant DMARC record sync is skipped.");
			}

			// Filled only with organizations that have MOS settings. It is read after the customer
			// loop by the risky sign-in phase.
			var allOrganizationsWithO365Users = new List<Providers.Base.HostedSolution.Organization>();
			foreach (var customer in customers)
			{
				// Checked before each customer, organization and package, and in each
				// multithreaded action, so a stop request takes effect between units of work.
				_taskManager.InterruptionPoint();
				_taskManager.Write($"Start for Customer: '{customer.UserName}'.");

				// A failure outside the per-organization and per-package handlers is logged, and
				// the loop moves on to the next customer. One example is loading the organization
				// list.
				try
				{
					// OrderBy on a bool puts false before true. Non-default organizations are
					// processed first and the default organization last, keeping their relative
					// order.
					var organizations = _organizationController.Value.GetAllOrganizationsByUserId(customer.UserId)
						.OrderBy(x => x.IsDefault)
						.ToArray();

					_taskManager.Write($"Organizations Count: {organizations.Count()}.");

					// Makes the not-matched contacts sync run at most once per customer. It runs
					// on the first organization that reaches the contacts sync.
					bool isRunSync = false;

					foreach (var organization in organizations)
					{
						_taskManager.InterruptionPoint();
						// An exception anywhere in one organization's sync is logged and skips
						// result.Add for that organization. Any partial report data gathered for
						// it is dropped, and the next organization is still processed.
						try
						{
							var reportDataItem = new ConnectWiseSyncTaskReportData();
							reportDataItem.Organization = organization;
							reportDataItem.Customer = customer;

							// get connectwise settings defined in cw bundle
							ConnectWisePolicySettingsModel orgConnectWiseSettings = GetConnectWiseSettingsForOrganization(organization.Id, connectWiseSettings, out int? orgServiceLevelId)
								?? connectWiseSettings;

							// When GetConnectWiseSettingsForOrganization returns null, the global
							// settings are used. The service level id comes from its out parameter
							// and is resolved against the preloaded levels.
							var orgServiceLevel = GetOrganizationServiceLevel(orgServiceLevelId, organizationServiceLevels);

							// check if the organization has MOS settings
							if (CheckIfOrganizationHaveMOSSettings(organization.PackageId, organization.Id))
							{
								// Everything from here to the contacts section runs only for
								// organizations with MOS settings. Organizations without them get
								// contacts sync only and are left out of the risky sign-in phase.
								var azureSecuritySettings = _organizationController.Value.GetOrganizationAzureSecuritySettings(organization.Id);
								var o365Settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);

								// Logs where the ticket defaults come from: the organization's
								// service level or its own Azure security settings.
								_taskManager.Write(ConnectWiseSettingsHelper.FollowsServiceLevel(azureSecuritySettings, orgServiceLevel)
									? $"ConnectWise Default Sync Settings from Organization Service Level '{orgServiceLevel.Name}'. Org id:'{organization.Id}'."
									: $"ConnectWise Default Sync Settings from the organization's own settings. Org id:'{organization.Id}'.");

								// The risky sign-in phase later calls GetUser(org.UserId) to
								// recover the customer. This assignment must therefore happen
								// before the organization is added to the list.
								organization.UserId = customer.UserId; // hack for make possible use O365 logic in the app context
								allOrganizationsWithO365Users.Add(organization);

								//Sync Incidents
								if (!inputData.DisableSyncIncidents)
								{
									// Each sync below follows the same pattern. The input flag can
									// skip it for the whole run. The organization or service level
									// setting can disable its ticket creation, which is logged.
									// Otherwise the sync fills its own property of the report
									// item.
									if (ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForIncidentsDisabled(azureSecuritySettings, orgServiceLevel))
									{
										_taskManager.Write($"Auto-Ticket Creation for Incidents Disabled. Package id:'{organization.PackageId}'. Org id:'{organization.Id}'.");
									}
									else
									{
										reportDataItem.IncidentsReportData = RunIncidentsSyncForOrganization(organization.Id, customer.ConnectWiseCompanyId, connectWiseApiClient, orgConnectWiseSettings, azureSecuritySettings, inputData);
									}
								}

								//Sync Security Recommendations
								if (!inputData.DisableSyncSecurityRecommendations)
								{
									// This check happens before the compliance null check. When
									// all recommendation tickets are disabled, a missing
									// compliance policy produces no warning.
									if (ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForSecurityRecommendationsAllDisabled(azureSecuritySettings, orgServiceLevel))
									{
										_taskManager.Write($"Auto-Ticket Creation for All Security Recommendations Disabled. Package id:'{organization.PackageId}'. Org id:'{organization.Id}'.");
									}
									else if (complianceSettings == null)
									{
										_taskManager.WriteWarning("Security Compliance Policy doesn't setup. That's required to start syncing of reommendations.");
									}
									else
									{
										// Compliance settings are loaded once per run, before the
										// customer loop, and are shared by every organization.
										// A threshold is only required for a severity level whose
										// ticket creation is enabled. Missing thresholds for
										// enabled levels produce warnings and do not stop the
										// sync.
										if (!ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForSecurityRecommendationsHighDisabled(azureSecuritySettings, orgServiceLevel))
										{
											if (!complianceSettings.RecommendationsSeverityHighThreshold.HasValue)
											{
												_taskManager.WriteWarning("High Recommendation Severity Treshold should be setup at Security Compliance Policy for start syncing of this recommendations.");
											}
										}
										if (!ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForSecurityRecommendationsMediumDisabled(azureSecuritySettings, orgServiceLevel))
										{
											if (!complianceSettings.RecommendationsSeverityMediumThreshold.HasValue)
											{
												_taskManager.WriteWarning("Medium Recommendation Severity Treshold should be setup at Security Compliance Policy for start syncing of this recommendations.");
											}
										}
										if (!ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForSecurityRecommendationsLowDisabled(azureSecuritySettings, orgServiceLevel))
										{
											if (!complianceSettings.RecommendationsSeverityLowThreshold.HasValue)
											{
												_taskManager.WriteWarning("Low Recommendation Severity Treshold should be setup at Security Compliance Policy for start syncing of this recommendations.");
											}
										}
										// The sync is skipped only when all three thresholds are
										// unset. It runs if any one threshold exists, whichever
										// severity levels are enabled. For example, with only the
										// Low threshold set and Low disabled, the sync is still
										// called.
										if (!complianceSettings.RecommendationsSeverityHighThreshold.HasValue && !complianceSettings.RecommendationsSeverityMediumThreshold.HasValue && !complianceSettings.RecommendationsSeverityLowThreshold.HasValue)
										{
											//no recommendations can sync
										}
										else
										{
											reportDataItem.SecurityRecommendationsReportData = RunSecurityRecommendationsSyncForOrganization(organization.Id, customer.ConnectWiseCompanyId, connectWiseApiClient, orgConnectWiseSettings, azureSecuritySettings, orgServiceLevel, complianceSettings, inputData);
										}
									}
								}

								//Sync Risky Users
								if (!inputData.DisableSyncRiskyUsers)
								{
									// The ticket setting and license checks are done inside
									// SyncRiskyUsers. It writes to the report item directly.
									SyncRiskyUsers(inputData, azureSecuritySettings, orgServiceLevel, orgConnectWiseSettings, organization, o365Settings, reportDataItem, customer, connectWiseApiClient);
								}

								//Sync Risk Detections
								if (!inputData.DisableSyncRiskDetections)
								{
									SyncRiskDetections(inputData, azureSecuritySettings, orgServiceLevel, orgConnectWiseSettings, organization, o365Settings, reportDataItem, customer, connectWiseApiClient);
								}

								//Sync Expiring Apple Certificates
								if (!inputData.DisableSyncExpiringAppleCertificates)
								{
									if (ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForExpiringAppleCertificatesDisabled(azureSecuritySettings, orgServiceLevel))
									{
										_taskManager.Write($"Auto-Ticket Creation for Expiring Apple MDM Push Certificates Disabled. Package id:'{organization.PackageId}'. Org id:'{organization.Id}'.");
									}
									else
									{
										reportDataItem.ExpiringAppleCertificatesReportData = RunExpiringAppleCertificatesSyncForOrganization(organization.Id, customer.ConnectWiseCompanyId, connectWiseApiClient, orgConnectWiseSettings, azureSecuritySettings, inputData);
									}
								}

								//Sync Expiring Apple VPP Tokens
								if (!inputData.DisableSyncExpiringAppleVppTokens)
								{
									if (ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForExpiringAppleVppTokensDisabled(azureSecuritySettings, orgServiceLevel))
									{
										_taskManager.Write($"Auto-Ticket Creation for Expiring Apple VPP Tokens Disabled. Package id:'{organization.PackageId}'. Org id:'{organization.Id}'.");
									}
									else
									{
										reportDataItem.ExpiringAppleVppTokensReportData = RunExpiringAppleVppTokensSyncForOrganization(organization.Id, customer.ConnectWiseCompanyId, connectWiseApiClient, orgConnectWiseSettings, azureSecuritySettings, inputData);
									}
								}

								//Sync Security Compliance Baseline Policy
								if (!inputData.DisableSyncSecurityComplianceBaselinePolicy)
								{
									if (ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForSecurityComplianceBaselinePolicyDisabled(azureSecuritySettings, orgServiceLevel))
									{
										_taskManager.Write($"Auto-Ticket Creation for Security Compliance Baseline Policy Disabled. Package id:'{organization.PackageId}'. Org id:'{organization.Id}'.");
									}
									else
									{
										reportDataItem.SecurityComplianceBaselinePolicyReportData = RunSecurityComplianceBaselinePolicySyncForOrganization(organization.Id, customer.ConnectWiseCompanyId, connectWiseApiClient, orgConnectWiseSettings, azureSecuritySettings, orgServiceLevel, inputData);
									}
								}

								// Sync Email Security Alerts
								if (!inputData.DisableSyncEmailSecurityAlerts)
								{
									if (ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForEmailSecurityAlertsDisabled(azureSecuritySettings, orgServiceLevel))
									{
										_taskManager.Write($"Auto-Ticket Creation for Email Security Alerts Disabled. Package id:'{organization.PackageId}'. Org id:'{organization.Id}'.");
									}
									else
									{
										reportDataItem.EmailSecurityAlertsReportData = RunEmailSecurityAlertsSyncForOrganization(organization.Id, customer.ConnectWiseCompanyId, connectWiseApiClient, orgConnectWiseSettings, azureSecuritySettings, inputData);
									}
								}

								// Sync Domains Dkim Signature
								if (!inputData.DisableSyncDomainsDkimSignature)
								{
									// DKIM signature sync also needs Exchange Online. Without it
									// nothing is logged and DomainsDkimSignatureReportData stays
									// unset.
									if (ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForDomainsDkimSignatureDisabled(azureSecuritySettings, orgServiceLevel))
									{
										_taskManager.Write($"Auto-Ticket Creation for Domains DKIM Signature Disabled. Package id:'{organization.PackageId}'. Org id:'{organization.Id}'.");
									}
									else if (CheckIfOrganizationHaveExchangeOnline(organization.PackageId, organization.Id))
									{
										reportDataItem.DomainsDkimSignatureReportData = RunDomainsDkimSignatureSyncForOrganization(organization.Id, customer.ConnectWiseCompanyId, connectWiseApiClient, orgConnectWiseSettings, azureSecuritySettings, inputData);
									}
								}

								// Sync Global Admins Without MFA
								if (!inputData.DisableSyncGlobalAdminsWithoutMfa)
								{
									if (ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForGlobalAdminsWithoutMfaDisabled(azureSecuritySettings, orgServiceLevel))
									{
										_taskManager.Write($"Auto-Ticket Creation for Global Admins Without MFA Disabled. Package id:'{organization.PackageId}'. Org id:'{organization.Id}'.");
									}
									else
									{
										reportDataItem.GlobalAdminsWithoutMfaReportData = RunGlobalAdminsWithoutMfaSyncForOrganization(organization.Id, customer.ConnectWiseCompanyId, connectWiseApiClient, orgConnectWiseSettings, azureSecuritySettings, inputData);
									}
								}
							}


							//Sync Contacts
							if (!inputData.DisableSyncContacts)
							{
								// check if syncing Contacts flag is set for organization
								if (ConnectWiseSettingsHelper.IsConnectWiseSyncContactsDisabled(_organizationController.Value.GetOrganizationAzureSecuritySettings(organization.Id), orgServiceLevel))
								{
									_taskManager.Write($"Sync of Contacts Disabled. Package id:'{organization.PackageId}'. Org id:'{organization.Id}'.");
								}
								else
								{
									// Contacts sync is outside the MOS block, so Azure security
									// settings are read again in the condition above for every
									// organization.
									var reportData = RunContactsSyncForOrganization(organization.Id, organization.PackageId, customer.ConnectWiseCompanyId, connectWiseApiClient, orgConnectWiseSettings, supportServiceLevels, countries, inputData);

									//sync not matched contacts
									if (!isRunSync)
									{
										// Uses the ids of all the customer's organizations, not
										// just this one. The not-matched items are appended to
										// this organization's contacts report.
										var notMatchedContactsReportData = RunNotMatchedContactsSyncForCustomer(customer.UserId, customer.ConnectWiseCompanyId, organizations.Select(x => x.Id).ToArray(), connectWiseApiClient, inputData.SyncContactsMarkNotMatchedAsInactive, inputData.TestMode);

										//set flag that contacts are synced
										isRunSync = true;

										reportData.Items.AddRange(notMatchedContactsReportData);
									}
									// Set after the append, so the stored report includes the
									// not-matched contacts when they ran.
									reportDataItem.ContactsReportData = reportData;
								}
							}

							// Reached only when no step above threw. It also adds items for
							// organizations where every sync was skipped.
							result.Add(reportDataItem);
						}
						catch (Exception e)
						{
							// Logged with the organization id so the failing organization can be
							// told apart within the customer.
							_taskManager.WriteError(e, $"Error on sync for organization id:{organization.Id}");
						}
					}

					//Sync DKIM, SPF and DMARC Records for Package
					if (!inputData.DisableSyncDomainsDkimRecordsDoesNotExist || !inputData.DisableSyncDomainsSpfRecordsDoesNotExist || !inputData.DisableSyncDomainsDmarcRecordsDoesNotExist || syncDomainsWithNonCompliantDmarcRecord)
					{
						// The package phase runs after all of a customer's organizations, if any
						// of the three missing-record syncs is enabled or the DMARC flag is true.
						// It uses the global ConnectWise settings, not per-organization ones.
						var packages = _packageController.Value.GetPackages(customer.UserId);

						_taskManager.Write($"Packages Count:{packages.Count}");
						foreach (var package in packages)
						{
							_taskManager.InterruptionPoint();
							_taskManager.Write($"Start for package id: {package.PackageId}. Package Name: '{package.PackageName}'.");
							try
							{
								// Domains and their TXT record info are loaded once per package
								// and shared by the missing-record and non-compliant DMARC syncs.
								var domains = GetPackageDomainsWithTxtRecordsInfo(package.PackageId);

								var reportDataItem = new ConnectWiseSyncTaskReportData();
								reportDataItem.Package = package;
								reportDataItem.Customer = customer;

								//Sync Domains Records DoesNotExist
								reportDataItem.DomainsRecordsDoesNotExistReportData =
									RunDomainsRecordsDoesNotExistSyncForPackage(package.PackageId, domains, inputData, customer.ConnectWiseCompanyId, connectWiseApiClient, connectWiseSettings);

								//Sync Domains With NonCompliant Dmarc Record
								if (syncDomainsWithNonCompliantDmarcRecord)
								{
									// dmarcRecordValue is the policy default checked above. It is
									// non-blank whenever this branch runs.
									reportDataItem.DomainsWithNonCompliantDmarcRecordReportData =
										RunDomainsWithNonCompliantDmarcRecordSyncForPackage(package.PackageId, domains, inputData, customer.ConnectWiseCompanyId, connectWiseApiClient, connectWiseSettings, dmarcRecordValue);
								}

								// As with organizations, a package is reported only when both
								// steps finish without an exception.
								result.Add(reportDataItem);
							}
							catch (Exception e)
							{
								_taskManager.WriteError(e, $"Error on sync for package id: {package.PackageId}. Package Name: '{package.PackageName}'.");
							}
							// Written after both success and a logged error, so each package start
							// message has a matching end.
							_taskManager.Write($"End for package id: {package.PackageId}. Package Name: '{package.PackageName}'.");
						}
					}
				}
				catch (Exception e)
				{
					// Logged without extra context. The customer end message below still follows.
					_taskManager.WriteError(e);
				}

				_taskManager.Write($"End for Customer:'{customer.UserName}'.");
			}

			//Sync Risky Sign-Ins
			if (!inputData.DisableSyncRiskySignIns)
			{
				try
				{
					// The risky sign-in phase runs once after all customers, over organizations
					// from every customer, with actions run in parallel through
					// TaskManagerForMultiActions.
					_taskManager.Write("Start SyncRiskySignIns multithreaded.");
					var multiThreadRunner = new TaskManagerForMultiActions(_taskManager, _systemController);
					multiThreadRunner.RunActionsMultithreaded(allOrganizationsWithO365Users, (org) =>
					{
						_taskManager.InterruptionPoint();

						// Recovers the customer from the UserId set during the customer loop. It
						// is used for the report and for its ConnectWise company id.
						var orgUser = _userController.Value.GetUser(org.UserId);
						var reportDataItem = new ConnectWiseSyncTaskReportData();
						reportDataItem.Organization = org;
						reportDataItem.Customer = orgUser;

						// Per-organization settings and service level are recomputed here rather
						// than carried over from the customer loop.
						ConnectWisePolicySettingsModel orgConnectWiseSettings = GetConnectWiseSettingsForOrganization(org.Id, connectWiseSettings, out int? orgServiceLevelId)
							?? connectWiseSettings;
						var orgServiceLevel = GetOrganizationServiceLevel(orgServiceLevelId, organizationServiceLevels);

						var azureSecuritySettings = _organizationController.Value.GetOrganizationAzureSecuritySettings(org.Id);
						var o365Settings = _organizationController.Value.GetOrganizationO365Settings(org.Id);

						SyncRiskySignIns(inputData, azureSecuritySettings, orgServiceLevel, orgConnectWiseSettings, org, o365Settings, reportDataItem, orgUser, connectWiseApiClient);

						// Several actions may add at the same time, and List<T> needs a lock for
						// concurrent writes. Every access in this phase goes through this lock.
						lock (result)
						{
							result.Add(reportDataItem);
						}
					});
				}
				catch (Exception e)
				{
					// Catches whatever RunActionsMultithreaded lets escape. The finally block logs
					// the end message either way.
					_taskManager.WriteError(e);
				}
				finally
				{
					_taskManager.Write("End SyncRiskySignIns multithreaded.");
				}
			}

			return result;
		}

		/// <summary>
		/// Fills RiskyUsersReportData unless ticket creation is disabled or the license rules it
		/// out.
		/// </summary>
		private void SyncRiskyUsers(ConnectWiseSyncTaskInputDataModel inputData, OrganizationAzureSecuritySettings azureSecuritySettings, OrganizationServiceLevel orgServiceLevel, ConnectWisePolicySettingsModel orgConnectWiseSettings, Providers.Base.HostedSolution.Organization org, Providers.Base.HostedSolution.OrganizationO365Settings o365Settings, ConnectWiseSyncTaskReportData orgReportData, UserInfo userInfo, ConnectWiseApiClient connectWiseApiClient)
		{
			if (ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForRiskyUsersDisabled(azureSecuritySettings, orgServiceLevel))
			{
				_taskManager.Write($"Auto-Ticket Creation for Risky Users Disabled. Package id:'{org.PackageId}'. " +
					$"Org id:'{org.Id}'.");
			}
			else
			{
				// External tenants skip the license lookup and use default, which is null for the
				// nullable enum. Null means the sync always runs for them.
				var licenseEnum = !o365Settings.IsExternalTenantBool
					? GetCachedAzureADLicense(org.Id)
					: default;

				// Runs for a null license or Premium P2 only. For example, an internal tenant
				// whose cached license is Premium P1 is skipped silently, with no log line.
				if (licenseEnum == null || licenseEnum == AzureADLicenseEnum.AzureADPremiumP2)
				{
					orgReportData.RiskyUsersReportData = RunRiskyUsersSyncForOrganization(org.Id, userInfo.ConnectWiseCompanyId, connectWiseApiClient, orgConnectWiseSettings, azureSecuritySettings, inputData);
				}
			}
		}

		/// <summary>
		/// Same structure as SyncRiskyUsers, but with a wider license rule. It is called from the
		/// multithreaded phase, so it writes only to its own report item.
		/// </summary>
		private void SyncRiskySignIns(ConnectWiseSyncTaskInputDataModel inputData, OrganizationAzureSecuritySettings azureSecuritySettings, OrganizationServiceLevel orgServiceLevel, ConnectWisePolicySettingsModel orgConnectWiseSettings, Providers.Base.HostedSolution.Organization org, Providers.Base.HostedSolution.OrganizationO365Settings o365Settings, ConnectWiseSyncTaskReportData orgReportData, UserInfo userInfo, ConnectWiseApiClient connectWiseApiClient)
		{
			if (ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForRiskySignInsDisabled(azureSecuritySettings, orgServiceLevel))
			{
				_taskManager.Write($"Auto-Ticket Creation for Risky Sign-ins Disabled. Package id:'{org.PackageId}'. Org id:'{org.Id}'.");
			}
			else
			{
				var licenseEnum = !o365Settings.IsExternalTenantBool
					? GetCachedAzureADLicense(org.Id)
					: default;

				// Accepts null, Premium P1 or Premium P2. An organization with P1 gets risky
				// sign-in tickets but not risky user tickets.
				if (licenseEnum is null or AzureADLicenseEnum.AzureADPremiumP1 or AzureADLicenseEnum.AzureADPremiumP2)
				{
					orgReportData.RiskySignInsReportData = RunRiskySignInsSyncForOrganization(org.Id, userInfo.ConnectWiseCompanyId, connectWiseApiClient, orgConnectWiseSettings, azureSecuritySettings, inputData);
				}
			}
		}

		/// <summary>
		/// Looks up the license once per organization id through GetOrAdd. The factory is called
		/// only for ids with no cached entry. Risky users and risky sign-ins for the same
		/// organization share that lookup.
		/// </summary>
		private AzureADLicenseEnum? GetCachedAzureADLicense(int orgId)
		{
			return _azureAdLicenseCache.GetOrAdd(orgId, id =>
				_microsoftOnlineServicesController.Value.GetAzureADLicense(id, false));
		}

		/// <summary>
		/// Loads the global ConnectWise settings and returns them together with the verification
		/// result. The caller gets the settings even when verification returns false.
		/// </summary>
		private (bool, ConnectWisePolicySettingsModel) VerifyConnectWiseSettings()
		{
			try
			{
				var connectWiseSettings = _connectWisePolicy.Value.GetSettings();
				var state = _connectWisePolicy.Value.VerifyConnectWiseSettings(connectWiseSettings);

				return (state, connectWiseSettings);
			}
			catch (Exception ex)
			{
				// Logs with context and rethrows, so the caller still sees the original exception.
				_taskManager.WriteError(ex, "Error on verify ConnectWise settings.");

				throw;
			}
		}
	}
}
