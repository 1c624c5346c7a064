/*
 * Handles the partner-side customer lifecycle and the API client identity used for each tenant.
 * Customer checks, profile reads and updates, creation and deletion are passed to partner API
 * client objects. Their failures are either logged and rethrown unwrapped, or, when the inner
 * exception is a CrestApiException, turned into errors on the returned result. Credential and
 * service-principal work runs MSOnline cmdlets in a PowerShell runspace that must be connected
 * with ConnectToMsol before any command. The internal helpers accept a runspace from their caller
 * so one connection can serve several steps, and they close a runspace only if they opened it.
 */
using Microsoft.Azure.ActiveDirectory.GraphClient;
using TalleRex.Core;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.MicrosoftOnlineServices.Exceptions;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.o365.Api;
using TalleRex.Providers.o365.Api.Entities.CrestApi;
using TalleRex.Providers.o365.Api.Entities.CrestApi.RequestEntities;
using TalleRex.Providers.ResultObjects;
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace TalleRex.Providers.MicrosoftOnline
{
    public partial class MicrosoftOnlineServices : ExchangeOnline, IMicrosoftOnlineServices, ISharePointOnlineService, IExchangeOnlineServer, IAzureService, ISkypeOnlineService, IAzureInformationProtectionService
    {
        #region Public functions

        public BoolResult VerifyCommunicationSettings()
        {
            Log.WriteStart("VerifyCommunicationSettings");
            // Results start as successful and become failures only through AddError; Value keeps
            // its default of false unless the call completes.
            var result = new BoolResult() { IsSuccess = true };
            try
            {
                // A fresh client is built from the partner URL and credentials on each call, so
                // this checks the settings currently configured rather than a cached connection.
                var communicationApiClient = new CommunicationApiClient(CommunicationApiUrl, PartnerUserName, PartnerPassword);
                // Any non-null registration cookie counts as a working connection; the cookie
                // itself is discarded.
                result.Value = communicationApiClient.GetRegistrationCookie() != null;
            }
            catch (Exception ex)
            {
                Log.WriteError("VerifyCommunicationSettings", ex);
                // Only a CrestApiException carried as the inner exception becomes a reported
                // error. For example, a wrapper exception whose inner exception is a
                // CrestApiException is added to the result as a message, while a wrapper around an
                // I/O error is unwrapped and thrown to the caller.
                if (ex.InnerException is CrestApiException)
                {
                    result.AddError(ex.InnerException.Message);
                }
                else
                {
                    // Throwing the inner exception when one exists hands the caller the underlying
                    // failure instead of the wrapper; with no inner exception the caught exception
                    // itself is thrown.
                    throw ex.InnerException ?? ex;
                }

            }
            finally
            {
                Log.WriteEnd("VerifyCommunicationSettings");
            }

            return result;
        }

        public virtual BoolResult CustomerExist(Guid tenantId)
        {
            Log.WriteStart("CustomerExist");
            Log.WriteInfo("Guid : {0}", tenantId);
            var result = new BoolResult() { IsSuccess = true };
            try
            {
                // A customer exists when the lookup by Azure tenant identity returns a non-null
                // record; a CrestApiException leaves Value false and adds an error instead.
                result.Value = (_customersApiClient.Value.GetByAzureIdentity(tenantId) != null);
            }
            catch (Exception ex)
            {
                Log.WriteError("CustomerExist", ex);
                if (ex.InnerException is CrestApiException)
                {
                    result.AddError(ex.InnerException.Message);
                }
                else
                {
                    throw ex.InnerException ?? ex;
                }

            }
            finally
            {
                Log.WriteEnd("CustomerExist");
            }

            return result;
        }

        public BoolResult IsAllowedDelegateAccessForCustomer(Guid tenantId)
        {
            // Unlike its neighbours, this method writes no start or end log entries and never
            // rethrows.
            var result = new BoolResult() { IsSuccess = true };
            try
            {
                // The partner center client takes the tenant as a string, so the Guid is formatted
                // with its default hyphenated form.
                result.Value = _partnerCenterApiClient.Value.IsAllowedDelegateAccessForCustomer(tenantId.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteError("IsAllowedDelegateAccessForCustomer", ex);
                // Every exception type is absorbed here, leaving Value false with the message
                // recorded on the result.
                result.AddError(ex.Message);
            }

            return result;
        }

        public O365Profile GetProfileByCustomerId(Guid id)
        {
            Log.WriteStart("GetProfileByCustomerId");
            Log.WriteInfo("Guid : {0}", id);
            try
            {
                // The API profile is read by customer id and mapped to the provider's O365Profile
                // through Convert; any failure, API error or not, is thrown rather than returned
                // in a result.
                var profile = _customersApiClient.Value.GetProfileByCustomerId(id);
                return Convert(profile);
            }
            catch (Exception ex)
            {
                Log.WriteError("GetProfileByCustomerId", ex);
                throw ex.InnerException ?? ex;
            }
            finally
            {
                Log.WriteEnd("GetProfileByCustomerId");
            }
        }

        public virtual O365Profile GetProfileByTenantId(Guid tenantId)
        {
            Log.WriteStart("GetProfileByTenantId");
            Log.WriteInfo("Guid : {0}", tenantId);
            try
            {
                // Same as the customer-id lookup but keyed by the Azure tenant id; a
                // CrestApiException is also thrown here, not converted into a result error.
                var profile = _customersApiClient.Value.GetProfileByAzureId(tenantId);
                return Convert(profile);
            }
            catch (Exception ex)
            {
                Log.WriteError("GetProfileByTenantId", ex);
                throw ex.InnerException ?? ex;
            }
            finally
            {
                Log.WriteEnd("GetProfileByTenantId");
            }
        }

        public virtual ResultObject UpdateProfile(Guid tenantId, O365Profile profile)
        {
            Log.WriteStart("UpdateProfile");
            Log.WriteInfo("Customer Guid : {0}", tenantId);
            var result = new ResultObject() { IsSuccess = true };
            try
            {
                // Both the current profile and the customer record are fetched before anything is
                // changed, because the update needs the profile's own update link and the
                // customer's API id.
                var crestProfile = _customersApiClient.Value.GetProfileByAzureId(tenantId);
                var crestCustomer = _customersApiClient.Value.GetByAzureIdentity(tenantId);
                // Copy writes the caller's values onto the freshly fetched API profile, so fields
                // that Copy does not set keep their current server values when the profile is sent
                // back.
                Copy(profile, crestProfile);
                // The profile is sent to the href taken from its Links.Update entry, not to a
                // built URL, together with the customer id read a line earlier.
                _customersApiClient.Value.Put(crestProfile.Links.Update.Href, crestProfile, crestCustomer.Id);
            }
            catch (Exception ex)
            {
                Log.WriteError("CreateCustomer", ex);
                if (ex.InnerException is CrestApiException)
                {
                    result.AddError(ex.InnerException.Message);
                }
                else
                {
                    throw ex.InnerException ?? ex;
                }

            }
            finally
            {
                Log.WriteEnd("UpdateProfile");
            }

            return result;
        }

        public virtual O365CustomerCreateResult CreateCustomer(O365CreateCustomer profile)
        {
            Log.WriteStart("CreateCustomer");
            var result = new O365CustomerCreateResult() { IsSuccess = true };
            // Missing partner credentials are reported as result errors before any API client is
            // touched; the user name is checked first, so when both are empty only the user-name
            // error is returned.
            if (string.IsNullOrEmpty(PartnerUserName))
            {
                result.AddError("Office 365 partner user name is not set");
                return result;
            }

            if (string.IsNullOrEmpty(PartnerPassword))
            {
                result.AddError("Office 365 partner password is not set");
                return result;
            }

            try
            {
                var crestProfile = Convert(profile);
                // The customer is created under the partner's AccountId; the response carries the
                // new customer record.
                var crestCustomer = _customersApiClient.Value.Create(crestProfile, AccountId);
                // CustomerId is the partner-side customer id, while TenantId comes from the Tid in
                // the customer's identity data, which is the value the other methods in this class
                // take as tenantId.
                result.CustomerId = crestCustomer.Customer.Id;
                result.TenantId = crestCustomer.Customer.Identity.IdentityData.Tid;
            }
            catch (Exception ex)
            {
                Log.WriteError("CreateCustomer", ex);
                if (ex.InnerException is CrestApiException)
                {
                    result.AddError(ex.InnerException.Message);
                }
                else
                {
                    throw ex.InnerException ?? ex;
                }
            }
            finally
            {
                Log.WriteEnd("CreateCustomer");
            }

            return result;
        }

        /// <summary>
        /// Delete Office 365 customer account and partner/customer relationship
        /// </summary>
        public void DeleteCustomer(Guid tenantId)
        {
            Log.WriteStart("DeleteCustomer");
            try
            {
                // Deletion goes through the partner center customers client; exceptions are
                // rethrown with their original stack and are not unwrapped, unlike most methods
                // here.
                PartnerCenterApiClientCustomers.Value.DeleteCustomer(tenantId);
            }
            catch (Exception ex)
            {
                Log.WriteError("DeleteCustomer", ex);
                throw;
            }
            finally
            {
                Log.WriteEnd("DeleteCustomer");
            }
        }

        /// <summary>
        /// Delete partner/customer relationship (the customer account is unmanaged)
        /// </summary>
        public void DeletePartnerCustomerRelationship(Guid tenantId)
        {
            Log.WriteStart("DeletePartnerCustomerRelationship");
            try
            {
                // Removes only the partner relationship through the same client; the rethrow below
                // keeps the original exception as well.
                PartnerCenterApiClientCustomers.Value.DeletePartnerCustomerRelationship(tenantId);
            }
            catch (Exception ex)
            {
                Log.WriteError("DeletePartnerCustomerRelationship", ex);
                throw;
            }
            finally
            {
                Log.WriteEnd("DeletePartnerCustomerRelationship");
            }
        }

        /// <summary>
        /// Get Office 365 customer or dynamic delegate API client credential
        /// </summary>
        /// <param name="tenantId"> If null -> Partner tenant</param>
        public O365ApiClientCredentialResult GetO365ApiClientCredential(Guid? tenantId)
        {
            // Passing no parent runspace makes the internal method open, connect and close its own
            // runspace.
            return GetO365ApiClientCredentialInternal(tenantId);
        }

        private O365ApiClientCredentialResult GetO365ApiClientCredentialInternal(Guid? tenantId, System.Management.Automation.Runspaces.Runspace parentRunspace = null)
        {
            Log.WriteStart("GetO365ApiClientCredential");
            var result = new O365ApiClientCredentialResult() { IsSuccess = true };

            System.Management.Automation.Runspaces.Runspace runspace = null;
            try
            {
                // A caller-supplied runspace is assumed to be connected already, so the connection
                // step below runs only for a runspace opened here.
                runspace = parentRunspace ?? _runspaceHelper.OpenRunspace();
                if (parentRunspace == null)
                {
                    object[] errors;
                    _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors, TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);
                    // Connection errors are merged into the result, and the method stops when that
                    // leaves it unsuccessful; the finally block still closes the runspace on that
                    // early return.
                    AddErrors(result, errors);
                    if (!result.IsSuccess)
                    {
                        return result;
                    }
                }

                var command = new System.Management.Automation.Runspaces.Command("Get-MsolServicePrincipalCredential");
                // With a null tenantId no TenantId parameter is sent, so the cmdlet works against
                // the partner's own tenant, as the summary above states.
                if (tenantId != null)
                {
                    command.Parameters.Add("TenantId", tenantId.Value);
                }
                command.Parameters.Add("ServicePrincipalName", O365ServicePrincipalName);
                command.Parameters.Add("ReturnKeyValues", 0);
                object[] getMsolServicePrincipalCredentialErrors;
                // Only the first credential returned is read; any others on the service principal
                // are ignored.
                var psObject = _runspaceHelper.ExecuteShellCommand(runspace, command, false, out getMsolServicePrincipalCredentialErrors).FirstOrDefault();
                // Cmdlet errors come back through the out array rather than as exceptions, so they
                // must be checked here before reading the output.
                if (getMsolServicePrincipalCredentialErrors.Any())
                {
                    AddErrors(result, getMsolServicePrincipalCredentialErrors);
                    return result;
                }

                // When no credential exists the result stays successful with a null Value;
                // RemoveO365ApiClientCredentialInternal relies on that null to skip the removal.
                if (psObject != null)
                {
                    var credential = new MsolServicePrincipalCredential();
                    // Properties are cast to nullable types, so an absent property gives null
                    // instead of failing the cast.
                    credential.KeyId = (Guid?)_runspaceHelper.GetPSObjectProperty(psObject, "KeyId");
                    credential.StartDate = (DateTime?)_runspaceHelper.GetPSObjectProperty(psObject, "StartDate");
                    credential.EndDate = (DateTime?)_runspaceHelper.GetPSObjectProperty(psObject, "EndDate");
                    result.Value = credential;
                }
            }
            catch (Exception ex)
            {
                Log.WriteError("GetO365ApiClientCredential", ex);
                throw ex.InnerException ?? ex;
            }
            finally
            {
                // The runspace is closed only when this method opened it, leaving a caller's
                // shared runspace open for its remaining steps.
                if (parentRunspace == null)
                {
                    _runspaceHelper.CloseRunspace(runspace);
                }

                Log.WriteEnd("GetO365ApiClientCredential");
            }

            return result;
        }

        /// <summary>
        /// Regenerate Office 365 customer or dynamic delegate API client credential
        /// </summary>
        public StringResultObject RegenerateO365ApiClientCredential(Guid? tenantId)
        {
            Log.WriteStart("RegenerateO365ApiClientCredential");
            var result = new StringResultObject() { IsSuccess = true };

            System.Management.Automation.Runspaces.Runspace runspace = null;
            try
            {
                // This method always opens and connects its own runspace and passes it to the
                // removal step, so the removal and the new credential both run on a single
                // connection.
                runspace = _runspaceHelper.OpenRunspace();
                object[] errors;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors, TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);
                AddErrors(result, errors);
                if (!result.IsSuccess)
                {
                    return result;
                }

                // The existing credential is removed before the new one is added. If the New
                // cmdlet later fails, the method returns errors after the old credential has
                // already been removed.
                var removeResult = RemoveO365ApiClientCredentialInternal(tenantId, runspace);
                if (!removeResult.IsSuccess)
                {
                    // Only the error codes of the removal result are copied over; its other
                    // contents are not used.
                    AddErrorCodes(result, removeResult.ErrorCodes);
                    return result;
                }

                // The new secret is generated locally by MosProviderHelper and sent as a
                // Password-type credential on the service principal.
                var newCredential = MosProviderHelper.GenerateAes256BitKey();
                var command = new System.Management.Automation.Runspaces.Command("New-MsolServicePrincipalCredential");
                if (tenantId != null)
                {
                    command.Parameters.Add("TenantId", tenantId.Value);
                }
                command.Parameters.Add("ServicePrincipalName", O365ServicePrincipalName);
                command.Parameters.Add("Type", "Password");
                command.Parameters.Add("Value", newCredential);

                _runspaceHelper.ExecuteShellCommand(runspace, command, false, out errors);
                if (errors.Any())
                {
                    AddErrors(result, errors);
                    return result;
                }

                // Value is set only after the New cmdlet reported no errors, so on every failure
                // path the result carries errors and a null secret.
                result.Value = newCredential;
            }
            catch (Exception ex)
            {
                Log.WriteError("RegenerateO365ApiClientCredential", ex);
                throw ex.InnerException ?? ex;
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);

                Log.WriteEnd("RegenerateO365ApiClientCredential");
            }

            return result;
        }

        /// <summary>
        /// Remove Office 365 customer or dynamic delegate API client credential
        /// </summary>
        public ResultObject RemoveO365ApiClientCredential(Guid? tenantId)
        {
            // Runs with no parent runspace, so the internal method connects on its own.
            return RemoveO365ApiClientCredentialInternal(tenantId);
        }

        private ResultObject RemoveO365ApiClientCredentialInternal(Guid? tenantId, System.Management.Automation.Runspaces.Runspace parentRunspace = null)
        {
            Log.WriteStart("RemoveO365ApiClientCredential");
            var result = new ResultObject() { IsSuccess = true };

            System.Management.Automation.Runspaces.Runspace runspace = null;
            try
            {
                runspace = parentRunspace ?? _runspaceHelper.OpenRunspace();
                if (parentRunspace == null)
                {
                    object[] errors;
                    _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors, TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);
                    AddErrors(result, errors);
                    if (!result.IsSuccess)
                    {
                        return result;
                    }
                }

                // The lookup shares this runspace, so it neither reconnects nor closes it.
                var credentialResult = GetO365ApiClientCredentialInternal(tenantId, runspace);
                if (!credentialResult.IsSuccess)
                {
                    // A failed lookup stops the removal; only its error codes are carried into
                    // this result.
                    AddErrorCodes(result, credentialResult.ErrorCodes);
                    return result;
                }

                // A null credential means there is nothing to remove, and the result stays
                // successful.
                if (credentialResult.Value != null)
                {
                    var command = new System.Management.Automation.Runspaces.Command("Remove-MsolServicePrincipalCredential");
                    if (tenantId != null)
                    {
                        command.Parameters.Add("TenantId", tenantId.Value);
                    }
                    command.Parameters.Add("ServicePrincipalName", O365ServicePrincipalName);
                    // Only the single KeyId returned by the lookup is removed, matching the
                    // lookup's use of the first credential.
                    command.Parameters.Add("KeyIds", credentialResult.Value.KeyId);
                    object[] removeMsolServicePrincipalCredentialErrors;
                    _runspaceHelper.ExecuteShellCommand(runspace, command, false, out removeMsolServicePrincipalCredentialErrors);
                    if (removeMsolServicePrincipalCredentialErrors.Any())
                    {
                        AddErrors(result, removeMsolServicePrincipalCredentialErrors);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteError("RemoveO365ApiClientCredential", ex);
                throw ex.InnerException ?? ex;
            }
            finally
            {
                if (parentRunspace == null)
                {
                    _runspaceHelper.CloseRunspace(runspace);
                }

                Log.WriteEnd("RemoveO365ApiClientCredential");
            }

            return result;
        }

        /// <summary>
        /// Create new or regenerate existing Office 365 customer or dynamic delegate API client credential
        /// </summary>
        /// <param name="tenantId">If null -> Partner tenant</param>
        public O365RegisterNewApiClientResult O365RegisterNewApiClient(Guid? tenantId)
        {
            // Calling with null clientId and clientSecret makes the full overload generate both
            // values.
            return O365RegisterNewApiClient(tenantId, null, null);
        }

        public O365RegisterNewApiClientResult O365RegisterNewApiClient(Guid? tenantId, Guid? clientId, string clientSecret)
        {
            Log.WriteStart("O365RegisterNewApiClient");
            var result = new O365RegisterNewApiClientResult() { IsSuccess = true };
            System.Management.Automation.Runspaces.Runspace runspace = null;
            try
            {
                runspace = _runspaceHelper.OpenRunspace();
                object[] errors;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors, TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);
                AddErrors(result, errors);
                if (!result.IsSuccess)
                {
                    return result;
                }

                // An existing registration for the tenant is removed first, so this method always
                // ends with a newly created service principal rather than an updated one.
                if (O365ApiClientIsRegistered(tenantId, runspace))
                {
                    O365RemoveApiClient(tenantId, runspace);
                }

                // Without a clientId a new Guid and a generated key are used and any clientSecret
                // argument is ignored; with a clientId the caller's secret is used as given,
                // including null.
                if (clientId == null)
                {
                    result.ClientId = Guid.NewGuid();
                    result.ClientSecret = MosProviderHelper.GenerateAes256BitKey();
                }
                else
                {
                    result.ClientId = clientId.Value;
                    result.ClientSecret = clientSecret;
                }

                // The service principal is created on the shared runspace using the chosen client
                // id and secret; the identifiers are already stored on the result, so they are
                // returned even when a later step fails.
                var servicePrincipalNameResult = CreateO365ApiClient(tenantId, runspace, result.ClientId, result.ClientSecret);
                if (!servicePrincipalNameResult.IsSuccess)
                {
                    // Value is read only after IsSuccess is checked, because CreateO365ApiClient
                    // leaves Value unset on every error path.
                    result.ErrorCodes.AddRange(servicePrincipalNameResult.ErrorCodes);
                    return result;
                }
                // The thread blocks for five seconds between creating the principal and assigning
                // its role; the code does not check whether the new principal is visible before
                // continuing.
                Task.Delay(5000).Wait();
                var command2 = new System.Management.Automation.Runspaces.Command("Add-MsolRoleMember");
                if (tenantId != null)
                {
                    command2.Parameters.Add("TenantId", tenantId.Value);
                }
                command2.Parameters.Add("RoleName", "Company Administrator");
                command2.Parameters.Add("RoleMemberType", "ServicePrincipal");
                // The role member is identified by the ObjectId returned from creation, not by the
                // client id.
                command2.Parameters.Add("RoleMemberObjectId", servicePrincipalNameResult.Value.ObjectId);

                _runspaceHelper.ExecuteShellCommand(runspace, command2, false, out errors);
                // Role-assignment errors are added to the result, but the generated ClientId and
                // ClientSecret remain on it.
                AddErrors(result, errors);
                // A second five-second block runs after role assignment, so a successful call
                // takes at least ten seconds.
                Task.Delay(5000).Wait();
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError("O365RegisterNewApiClient", ex);
                throw ex.InnerException ?? ex;
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);

                Log.WriteEnd("O365RegisterNewApiClient");
            }
        }

        /// <summary>
        /// Create Office 365 customer or dynamic delegate API client if it is not registered yet
        /// </summary>
        /// <param name="tenantId">If null -> Partner tenant</param>
        public ResultObject O365RegisterApiClientIfNotExist(Guid? tenantId, Guid clientId, string clientSecret)
        {
            Log.WriteStart("O365RegisterApiClientIfNotExist");
            var result = new ResultObject() { IsSuccess = true };
            System.Management.Automation.Runspaces.Runspace runspace = null;
            try
            {
                runspace = _runspaceHelper.OpenRunspace();
                object[] errors;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors, TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);
                AddErrors(result, errors);
                if (!result.IsSuccess)
                {
                    return result;
                }
                // An existing registration is left as it is; the clientId and clientSecret passed
                // in are then not compared with it or applied to it, and the result reports
                // success.
                if (!O365ApiClientIsRegistered(tenantId, runspace))
                {
                    var servicePrincipalNameResult = CreateO365ApiClient(tenantId, runspace, clientId, clientSecret);
                    if (!servicePrincipalNameResult.IsSuccess)
                    {
                        result.ErrorCodes.AddRange(servicePrincipalNameResult.ErrorCodes);
                        return result;
                    }
                    // Here the pause before role assignment is three seconds, and no pause follows
                    // the assignment.
                    Task.Delay(3000).Wait();
                    var command2 = new System.Management.Automation.Runspaces.Command("Add-MsolRoleMember");
                    if (tenantId != null)
                    {
                        command2.Parameters.Add("TenantId", tenantId.Value);
                    }
                    command2.Parameters.Add("RoleName", "Company Administrator");
                    command2.Parameters.Add("RoleMemberType", "ServicePrincipal");
                    command2.Parameters.Add("RoleMemberObjectId", servicePrincipalNameResult.Value.ObjectId);

                    _runspaceHelper.ExecuteShellCommand(runspace, command2, false, out errors);
                    AddErrors(result, errors);
                }
                return result;

            }
            catch (Exception ex)
            {
                Log.WriteError("O365RegisterApiClientIfNotExist", ex);
                throw ex.InnerException ?? ex;
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);

                Log.WriteEnd("O365RegisterApiClientIfNotExist");
            }
        }

        public MsolServicePrincipalNameResult CreateO365ApiClient(Guid? tenantId, System.Management.Automation.Runspaces.Runspace runspace, Guid clientId, string clientSecret)
        {
            Log.WriteStart("GetO365ApiClient");
            var result = new MsolServicePrincipalNameResult() { IsSuccess = true };
            // The flag records whether this method owns the runspace, because the parameter
            // variable is overwritten with the newly opened one a few lines below.
            var createRunspace = (runspace == null);
            try
            {
                if (runspace == null)
                {
                    runspace = _runspaceHelper.OpenRunspace();
                    object[] errors1;
                    _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors1, TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);
                }
                // The same O365ServicePrincipalName is used as both the service principal name and
                // the display name, and the caller's clientId becomes the AppPrincipalId.
                var command = new System.Management.Automation.Runspaces.Command("New-MsolServicePrincipal");
                if (tenantId != null)
                {
                    command.Parameters.Add("TenantId", tenantId.Value);
                }
                command.Parameters.Add("ServicePrincipalNames", O365ServicePrincipalName);
                command.Parameters.Add("DisplayName", O365ServicePrincipalName);
                command.Parameters.Add("AppPrincipalId", clientId);
                command.Parameters.Add("Type", "Password");
                command.Parameters.Add("Value", clientSecret);
                object[] errors;
                // Only the first object returned by the cmdlet is read to obtain the new
                // principal's ObjectId.
                var psObject = _runspaceHelper.ExecuteShellCommand(runspace, command, false, out errors).FirstOrDefault();
                if (errors.Any())
                {
                    AddErrors(result, errors);
                    return result;
                }

                var spn = new MsolServicePrincipalName();
                spn.ObjectId = (Guid?)_runspaceHelper.GetPSObjectProperty(psObject, "ObjectId");
                result.Value = spn;
            }
            catch (Exception ex)
            {
                // Exceptions are recorded on the result with an empty message prefix instead of
                // being thrown, so callers must check IsSuccess before reading Value.
                result.AddError("", ex);

            }
            finally
            {
                // The runspace is closed only when this method opened it, using the flag captured
                // before the parameter was replaced.
                if (createRunspace)
                {
                    _runspaceHelper.CloseRunspace(runspace);
                }
                Log.WriteEnd("GetO365ApiClient");
            }

            return result;
        }

        public MsolServicePrincipalNameResult GetO365ApiClient(Guid? tenantId, System.Management.Automation.Runspaces.Runspace runspace)
        {
            Log.WriteStart("GetO365ApiClient");
            var result = new MsolServicePrincipalNameResult() { IsSuccess = true };
            var createRunspace = (runspace == null);
            try
            {
                if (runspace == null)
                {
                    runspace = _runspaceHelper.OpenRunspace();
                    object[] errors1;
                    _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors1, TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);
                }
                var command = new System.Management.Automation.Runspaces.Command("Get-MsolServicePrincipal");
                // The principal is looked up by O365ServicePrincipalName, and the tenant is added
                // only when one is given; otherwise the lookup runs in the partner tenant.
                command.Parameters.Add("ServicePrincipalName", O365ServicePrincipalName);
                if (tenantId != null)
                {
                    command.Parameters.Add("TenantId", tenantId.Value);
                }

                object[] errors;
                // As in creation, only the first matching principal's ObjectId is read.
                var psObject = _runspaceHelper.ExecuteShellCommand(runspace, command, false, out errors).FirstOrDefault();
                if (errors.Any())
                {
                    AddErrors(result, errors);
                    return result;
                }

                var spn = new MsolServicePrincipalName();
                spn.ObjectId = (Guid?)_runspaceHelper.GetPSObjectProperty(psObject, "ObjectId");
                result.Value = spn;

            }
            catch (Exception ex)
            {
                // Failures become result errors here too, so this method does not throw on
                // exceptions from the runspace helper.
                result.AddError("", ex);

            }
            finally
            {
                if (createRunspace)
                {
                    _runspaceHelper.CloseRunspace(runspace);
                }
                Log.WriteEnd("GetO365ApiClient");

            }

            return result;
        }
        #endregion
    }
}
