/*
 * Manages password policies, user password settings, user principal names, tenant domains and the
 * API service principal of an Office 365 tenant by running MSOnline PowerShell cmdlets. Nearly
 * every method follows the same path: open a runspace through _runspaceHelper, connect with
 * ConnectToMsol using the partner credentials and application client settings, build one cmdlet
 * with the tenant id, run it, and turn the errors it returns into the result. Methods that return
 * ResultObject report bad input and cmdlet errors inside the result. The Get methods instead throw
 * ArgumentException for bad input and return null when the cmdlet fails. Runspaces opened here are
 * closed in finally, and unexpected exceptions are logged and rethrown through Throw.
 */
using System;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using TalleRex.Core;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.MicrosoftOnlineServices;
using Microsoft.Azure.ActiveDirectory.GraphClient;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;

namespace TalleRex.Providers.MicrosoftOnline
{
    public partial class MicrosoftOnlineServices : ExchangeOnline,
        IMicrosoftOnlineServices,
        ISharePointOnlineService,
        IExchangeOnlineServer,
        IAzureService,
        ISkypeOnlineService,
        IAzureInformationProtectionService
    {
        /// <summary>
        /// Returns true when Get-MsolServicePrincipal finds the principal named
        /// O365ServicePrincipalName without errors, and false on any error or exception. A caller
        /// may pass an open, connected runspace to share one session; when runspace is null a
        /// runspace is opened and connected here, and only that one is closed afterwards.
        /// </summary>
        public bool O365ApiClientIsRegistered(Guid? tenantId, Runspace runspace)
        {
            Log.WriteStart("O365ApiClientIsRegistered");
            // Captured before runspace is replaced below, so finally closes only a runspace this
            // method opened and never one owned by the caller.
            bool isNewRunspace = runspace == null;

            try
            {
                object[] errors;
                if (runspace == null)
                {
                    runspace = _runspaceHelper.OpenRunspace();
                    // The errors filled here are not checked; the same variable is overwritten by
                    // the cmdlet call, so the return value depends only on the cmdlet's errors.
                    _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors, TalleRexApplicationClientId,
                        TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);
                }

                Command cmd = new Command("Get-MsolServicePrincipal");
                // Without a tenant id the cmdlet runs with no TenantId parameter, in the context
                // of the connected account itself.
                if (tenantId.HasValue)
                    cmd.Parameters.Add("TenantId", tenantId.Value);

                cmd.Parameters.Add("ServicePrincipalName", O365ServicePrincipalName);

                _runspaceHelper.ExecuteShellCommand(runspace, cmd, false, out errors);

                // The registration test is only whether the lookup produced errors; the returned
                // objects are not inspected.
                return !errors.Any();
            }
            catch (Exception)
            {
                // Any exception, including a failure to open or connect the runspace, is reported
                // as not registered rather than thrown.
                return false;
            }
            finally
            {
                if (isNewRunspace) _runspaceHelper.CloseRunspace(runspace);
                Log.WriteEnd("O365ApiClientIsRegistered");
            }
        }

        /// <summary>
        /// Removes the O365ServicePrincipalName service principal with Remove-MsolServicePrincipal
        /// and returns true when the cmdlet reports no errors. It shares the runspace rules of
        /// O365ApiClientIsRegistered: a passed runspace is used and left open, and a null one is
        /// opened, connected and closed here.
        /// </summary>
        public bool O365RemoveApiClient(Guid? tenantId, Runspace runspace)
        {
            Log.WriteStart("O365RemoveApiClient");
            bool isNewRunspace = runspace == null;
            try
            {
                object[] errors;
                if (runspace == null)
                {
                    runspace = _runspaceHelper.OpenRunspace();
                    _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors, TalleRexApplicationClientId,
                        TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);
                }

                Command cmd = new Command("Remove-MsolServicePrincipal");
                if (tenantId.HasValue)
                    cmd.Parameters.Add("TenantId", tenantId.Value);

                cmd.Parameters.Add("ServicePrincipalName", O365ServicePrincipalName);
                _runspaceHelper.ExecuteShellCommand(runspace, cmd, false, out errors);
                // As in the lookup above, connection errors are replaced by the cmdlet's errors
                // before this check.
                return !errors.Any();
            }
            catch (Exception)
            {
                // Exceptions are swallowed and reported as false, so callers cannot tell a failed
                // removal from a failed connection.
                return false;
            }
            finally
            {
                if (isNewRunspace) _runspaceHelper.CloseRunspace(runspace);
                Log.WriteEnd("O365RemoveApiClient");
            }
        }

        /// <summary>
        /// Applies the tenant's password policy for one domain with Set-MsolPasswordPolicy. Missing
        /// input is reported through the result, not thrown.
        /// </summary>
        public ResultObject SetO365PasswordPolicy(string domainName, OrganizationO365Settings o365Settings, OrganizationPasswordSettings pswSettings)
        {
            Log.WriteStart("SetO365PasswordPolicy");
            var result = new ResultObject { IsSuccess = true };

            if (string.IsNullOrEmpty(domainName))
            {
                // Only the exception's Message is used as the error text; the exception itself is
                // never thrown.
                result.AddError(new NullReferenceException("domainName").Message);
                return result;
            }

            if (o365Settings == null || pswSettings == null)
            {
                result.AddError("Office 365 settings is not set");
                return result;
            }

            Runspace runspace = null;
            try
            {
                runspace = _runspaceHelper.OpenRunspace();

                object[] errors;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors, TalleRexApplicationClientId,
                    TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);

                // AddErrors copies the connection errors into the result, and the IsSuccess check
                // stops the method before any cmdlet runs when the connection step left the result
                // unsuccessful.
                AddErrors(result, errors);
                if (!result.IsSuccess)
                    return result;

                Command cmd = new Command("Set-MsolPasswordPolicy");
                cmd.Parameters.Add("TenantId", o365Settings.TenantId);
                cmd.Parameters.Add("DomainName", domainName);
                // NotificationDays is sent on every call, whatever its value.
                cmd.Parameters.Add("NotificationDays", pswSettings.NotificationDays);
                // A MaxPasswordAge of 0 leaves ValidityPeriod out of the command; any other value,
                // for example 90, is sent as ValidityPeriod 90.
                if (pswSettings.MaxPasswordAge != 0)
                    cmd.Parameters.Add("ValidityPeriod", pswSettings.MaxPasswordAge);

                _runspaceHelper.ExecuteShellCommand(runspace, cmd, false, out errors);
                AddErrors(result, errors);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                // Throw is given the exception and its return value is thrown, so callers receive
                // whatever exception Throw produces after the error has been logged.
                throw Throw(ex);
            }
            finally
            {
                // Runs on every path, including the early return after a failed connection;
                // runspace is still null if OpenRunspace itself threw.
                _runspaceHelper.CloseRunspace(runspace);
                Log.WriteEnd("SetO365PasswordPolicy");
            }
        }

        /// <summary>
        /// Resolves the user through the Graph API by Azure object id, then delegates to
        /// SetO365UserPasswordNeverExpire with the principal name the Graph returns instead of the
        /// one passed in. The passed userPrincipalName only goes to the lookup, so the cmdlet
        /// targets the name currently stored in Azure.
        /// </summary>
        public ResultObject SetO365UserPasswordNeverExpireUsingObjectId(string userPrincipalName, string azureObjectId, OrganizationO365Settings o365Settings, bool value)
        {
            var graphApiClient = GetGraphApiClient(o365Settings);
            var user = graphApiClient.GetUserByObjectId(azureObjectId, userPrincipalName);

            return SetO365UserPasswordNeverExpire(user.UserPrincipalName, o365Settings, value);
        }
        /// <summary>
        /// Sets or clears the PasswordNeverExpire flag of one user with Set-MsolUser in the tenant
        /// given by o365Settings.TenantId.
        /// </summary>
        public ResultObject SetO365UserPasswordNeverExpire(string userPrincipalName, OrganizationO365Settings o365Settings, bool value)
        {
            Log.WriteStart("SetO365UserPasswordNeverExpire");
            var result = new ResultObject { IsSuccess = true };

            if (string.IsNullOrEmpty(userPrincipalName))
            {
                result.AddError(new NullReferenceException("userPrincipalName").Message);
                return result;
            }

            if (o365Settings == null)
            {
                result.AddError("Office 365 settings is not set");
                return result;
            }
            
            Runspace runspace = null;
            try
            {
                runspace = _runspaceHelper.OpenRunspace();

                object[] errors;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors, TalleRexApplicationClientId,
                    TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);

                AddErrors(result, errors);
                if (!result.IsSuccess)
                    return result;

                // The principal name and tenant are logged before the command is sent.
                Log.WriteInfo(string.Format("userPrincipalName: '{0}', TenantId: '{1}'", userPrincipalName, o365Settings.TenantId));
                Command cmd = new Command("Set-MSOLUser");
                cmd.Parameters.Add("UserPrincipalName", userPrincipalName);
                cmd.Parameters.Add("TenantId", o365Settings.TenantId);
                // value is passed straight through: true turns on password never expires for the
                // user, false turns it off.
                cmd.Parameters.Add("PasswordNeverExpire", value);
                _runspaceHelper.ExecuteShellCommand(runspace, cmd, false, out errors);
                AddErrors(result, errors);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw Throw(ex);
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);
                Log.WriteEnd("SetO365UserPasswordNeverExpire");
            }
        }

        /// <summary>
        /// Renames a user's principal name. The current name is first looked up in Azure by the
        /// user's object id, then a Get-MsolUser to Set-MsolUserPrincipalName pipeline is run as
        /// script text. Only user.UserPrincipalName is checked before use; the user object itself
        /// is dereferenced without a check.
        /// </summary>
        public ResultObject SetO365UserPrincipalName(OrganizationUser user, string newUserPrincipalName, OrganizationO365Settings o365Settings)
        {
            Log.WriteStart("SetO365UserPrincipalName");
            var result = new ResultObject { IsSuccess = true };

            if (string.IsNullOrEmpty(user.UserPrincipalName))
            {
                result.AddError(new NullReferenceException("userPrincipalName").Message);
                return result;
            }

            if (string.IsNullOrEmpty(newUserPrincipalName))
            {
                result.AddError(new NullReferenceException("newUserPrincipalName").Message);
                return result;
            }

            if (o365Settings == null)
            {
                result.AddError("Office 365 settings is not set");
                return result;
            }
            
            Runspace runspace = null;
            try
            {
                // The Graph lookup happens before any runspace is opened, so a Graph failure
                // reaches the catch with runspace still null.
                var graphApiClient = GetGraphApiClient(o365Settings);
                var azureObjectId = user.AzureObjectId;
                var currentUserPrincipalName = user.UserPrincipalName;
                var userByObjectIdDic = graphApiClient.GetUserByObjectId(azureObjectId, currentUserPrincipalName);
                // The name from Azure, not the one stored on the user, selects the user for
                // Get-MsolUser, so the pipeline finds the user even when the local copy of the
                // name is stale.
                var azureUserPrincipalName = userByObjectIdDic.UserPrincipalName;     

                runspace = _runspaceHelper.OpenRunspace();
                object[] errors;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors, TalleRexApplicationClientId,
                    TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);

                AddErrors(result, errors);
                if (!result.IsSuccess)
                    return result;

                // A pipeline cannot be built from one Command object, so it is composed as script
                // text; both principal names go through QuotePowerShellLiteral before they are
                // placed in the script, while the tenant id is formatted in directly.
                var commands = new System.Collections.Generic.List<string>
                {
                    string.Format("Get-MsolUser -TenantId {0} -UserPrincipalName {1} ", o365Settings.TenantId, QuotePowerShellLiteral(azureUserPrincipalName)) +
                    string.Format("| Set-MsolUserPrincipalName -TenantId {0} -NewUserPrincipalName {1}", o365Settings.TenantId, QuotePowerShellLiteral(newUserPrincipalName)),
                };

                // ExecuteLocalScript runs the script lines in the connected runspace and fills
                // errors the same way ExecuteShellCommand does in the other methods.
                _runspaceHelper.ExecuteLocalScript(runspace, commands, out errors);
                AddErrors(result, errors);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw Throw(ex);
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);
                Log.WriteEnd("SetO365UserPrincipalName");
            }
        }

        /// <summary>
        /// Converts a domain to another authentication type. Only MosDomainTypes.Managed is
        /// handled, through Convert-MsolDomainToStandard; the partner credentials and domain name
        /// are checked first and reported through the result.
        /// </summary>
        public ResultObject ChangeO365DomainType(OrganizationO365Settings settings, string domainName, MosDomainTypes type)
        {
            Log.WriteStart("ChangeDomainType");
            Log.WriteInfo("Domain: {0}", domainName);
            Log.WriteInfo("Type: {0}", type);

            var result = new ResultObject { IsSuccess = true };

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

            if (string.IsNullOrEmpty(domainName))
            {
                result.AddError(new NullReferenceException("domainName").Message);
                return result;
            }

            Runspace runspace = null;
            try
            {
                runspace = _runspaceHelper.OpenRunspace();

                object[] errors;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors, TalleRexApplicationClientId,
                    TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);

                AddErrors(result, errors);
                if (!result.IsSuccess)
                    return result;

                // cmd starts as null and is set only in the Managed branch; every other branch
                // throws before cmd is used.
                Command cmd=null;
                if (type == MosDomainTypes.Managed)
                {
                    cmd = new Command("Convert-MsolDomainToStandard");
                    // SkipUserConversion true converts only the domain and leaves its users
                    // unconverted.
                    cmd.Parameters.Add("SkipUserConversion", true);
                    // settings.TenantId must have a value; reading Value on an empty Guid? throws
                    // InvalidOperationException, which the catch logs and rethrows.
                    cmd.Parameters.Add("TenantId", settings.TenantId.Value);
                    cmd.Parameters.Add("PasswordFile", @"c:\ignore.txt");
                }
                else
                {
                    // Thrown inside the try after connecting, so an unsupported type is logged and
                    // rethrown through Throw rather than returned as a result error.
                    throw new ArgumentOutOfRangeException("type");
                }

                // DomainName is added after the branch, so it is common to every command this
                // method could build.
                cmd.Parameters.Add("DomainName", domainName);
                _runspaceHelper.ExecuteShellCommand(runspace, cmd, false, out errors);
                AddErrors(result, errors);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw Throw(ex);
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);
                Log.WriteEnd("ChangeDomainType");
            }
        }

        /// <summary>
        /// Deletes a domain from the tenant with Remove-MsolDomain. Removing a domain that is
        /// already absent counts as success.
        /// </summary>
        public ResultObject RemoveO365Domain(OrganizationO365Settings settings, string domainName)
        {
            Log.WriteStart("RemoveO365Domain");
            Log.WriteInfo("Domain: {0}", domainName);

            var result = new ResultObject { IsSuccess = true };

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

            if (string.IsNullOrEmpty(domainName))
            {
                result.AddError(new NullReferenceException("domainName").Message);
                return result;
            }

            Runspace runspace = null;
            try
            {
                runspace = _runspaceHelper.OpenRunspace();

                object[] errors;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors, TalleRexApplicationClientId,
                    TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);

                AddErrors(result, errors);
                if (!result.IsSuccess)
                    return result;

                Command cmd = new Command("Remove-MsolDomain");
                // Force is set so that the cmdlet does not prompt for confirmation.
                cmd.Parameters.Add("Force", true);
                cmd.Parameters.Add("DomainName", domainName);
                cmd.Parameters.Add("TenantId", settings.TenantId.Value);
                _runspaceHelper.ExecuteShellCommand(runspace, cmd, false, out errors);

                // If any error message contains this domain does not exist, compared in lower
                // case, none of the errors are added and the result stays successful. For example,
                // an error reading This domain does not exist in the tenant leaves IsSuccess true,
                // and any other errors from the same call are dropped along with it.
                if(!errors.Any(x=>x.ToString().ToLowerInvariant().Contains("this domain does not exist")))
                    AddErrors(result, errors);

                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw Throw(ex);
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);
                Log.WriteEnd("RemoveO365Domain");
            }
        }

        /// <summary>
        /// Adds a domain to the tenant with New-MsolDomain and returns its details in
        /// O365DomainInfoResult.Value.
        /// </summary>
        public O365DomainInfoResult AddO365Domain(OrganizationO365Settings settings, string domainName)
        {
            Log.WriteStart("AddO365Domain");
            Log.WriteInfo("Domain: {0}", domainName);

            var result = new O365DomainInfoResult { IsSuccess = true };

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

            if (string.IsNullOrEmpty(domainName))
            {
                result.AddError(new NullReferenceException("domainName").Message);
                return result;
            }

            Runspace runspace = null;
            try
            {
                runspace = _runspaceHelper.OpenRunspace();

                object[] errors;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors, TalleRexApplicationClientId,
                    TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);

                AddErrors(result, errors);
                if (!result.IsSuccess)
                    return result;

                Command cmd = new Command("New-MsolDomain");
                cmd.Parameters.Add("Name", domainName);
                cmd.Parameters.Add("TenantId", settings.TenantId.Value);

                // Only the first object the cmdlet returns is kept; FirstOrDefault yields null
                // when it returns none.
                var psResult = _runspaceHelper.ExecuteShellCommand(runspace, cmd, false, out errors).FirstOrDefault();
                AddErrors(result, errors);

                // Value is filled only when neither the connection nor the cmdlet produced errors,
                // so on failure it keeps its default.
                if (result.IsSuccess)
                {
                    result.Value = ConvertToO365DomainInfo(psResult);
                }
                
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw Throw(ex);
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);
                Log.WriteEnd("AddO365Domain");
            }
        }

        /// <summary>
        /// Reads one domain of the tenant with Get-MsolDomain. Bad input throws ArgumentException,
        /// a failed connection throws, and a failing or empty lookup returns null after its errors
        /// have been logged.
        /// </summary>
        public O365DomainInfo GetO365Domain(OrganizationO365Settings settings, string domainName)
        {
            Log.WriteStart("GetO365Domain");
            Log.WriteInfo("Domain: {0}", domainName);

            if (string.IsNullOrEmpty(PartnerUserName))
            {
                throw new ArgumentException("Office 365 partner user name is not set");
            }

            if (string.IsNullOrEmpty(PartnerPassword))
            {
                throw new ArgumentException("Office 365 partner password is not set");
            }

            if (string.IsNullOrEmpty(domainName))
            {
                // The message is the parameter name, while the two checks above use full
                // sentences.
                throw new ArgumentException("domainName");
            }

            Runspace runspace = null;
            try
            {
                runspace = _runspaceHelper.OpenRunspace();

                object[] errors;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors, TalleRexApplicationClientId,
                    TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);

                // Only the first connection error becomes the exception message; the general
                // Exception is then caught below, logged and rethrown through Throw.
                if (errors.Any())
                    throw new Exception(errors.First().ToString());

                Command cmd = new Command("Get-MsolDomain");
                cmd.Parameters.Add("DomainName", domainName);
                cmd.Parameters.Add("TenantId", settings.TenantId.Value);

                var result = _runspaceHelper.ExecuteShellCommand(runspace, cmd, false, out errors).FirstOrDefault();

                // A cmdlet error and an empty result are treated the same, so callers such as
                // VerifyO365Domain see null for a domain that does not exist as well as for a
                // failed call.
                if (errors.Any() || result == null)
                {
                    foreach (var error in errors)
                        Log.WriteError(error.ToString());
                    return null;
                }

                // ConvertToO365DomainInfo maps the returned PowerShell object onto O365DomainInfo,
                // whose Status is read by VerifyO365Domain.
                return ConvertToO365DomainInfo(result);
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw Throw(ex);
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);
                Log.WriteEnd("GetO365Domain");
            }
        }

        /// <summary>
        /// Lists every domain of the tenant by running Get-MsolDomain with only TenantId. It
        /// follows the same error rules as GetO365Domain: bad input throws, and cmdlet errors are
        /// logged and turn into a null list.
        /// </summary>
        public System.Collections.Generic.List<O365DomainInfo> GetO365AllTenantDomains(OrganizationO365Settings settings)
        {
            Log.WriteStart("GetO365AllTenantDomains");


            if (string.IsNullOrEmpty(PartnerUserName))
            {
                throw new ArgumentException("Office 365 partner user name is not set");
            }

            if (string.IsNullOrEmpty(PartnerPassword))
            {
                throw new ArgumentException("Office 365 partner password is not set");
            }

            // TenantId is checked up front here, unlike the single-domain methods, which rely on
            // Value throwing later.
            if (!settings.TenantId.HasValue)
            {
                throw new ArgumentException("TenantId is null");
            }


            Runspace runspace = null;
            try
            {
                runspace = _runspaceHelper.OpenRunspace();

                object[] errors;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors, TalleRexApplicationClientId,
                    TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);

                if (errors.Any())
                    throw new Exception(errors.First().ToString());

                Command cmd = new Command("Get-MsolDomain");
                cmd.Parameters.Add("TenantId", settings.TenantId.Value);

                var result = _runspaceHelper.ExecuteShellCommand(runspace, cmd, false, out errors);

                // Returns null, not an empty list, on any cmdlet error; a call that succeeds with
                // no domains gives an empty list.
                if (errors.Any() || result == null)
                {
                    foreach (var error in errors)
                        Log.WriteError(error.ToString());
                    return null;
                }

                // Each object the cmdlet returns becomes one O365DomainInfo, in the cmdlet's
                // order.
                return result.Select(ConvertToO365DomainInfo).ToList();
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw Throw(ex);
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);
                Log.WriteEnd("GetO365Domain");
            }
        }

        /// <summary>
        /// Fetches the DNS record the tenant expects for proving ownership of a domain, with
        /// Get-MsolDomainVerificationDNS. Only the first record returned is used, and errors or no
        /// record give null.
        /// </summary>
        public O365DomainVerificationDns GetO365DomainVerificationDns(OrganizationO365Settings settings, string domainName)
        {
            Log.WriteStart("GetO365DomainVerificationDns");
            Log.WriteInfo("Domain: {0}", domainName);

            if (string.IsNullOrEmpty(PartnerUserName))
            {
                throw new ArgumentException("Office 365 partner user name is not set");
            }

            if (string.IsNullOrEmpty(PartnerPassword))
            {
                throw new ArgumentException("Office 365 partner password is not set");
            }

            if (string.IsNullOrEmpty(domainName))
            {
                throw new ArgumentException("domainName");
            }

            Runspace runspace = null;
            try
            {
                runspace = _runspaceHelper.OpenRunspace();

                object[] errors;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors, TalleRexApplicationClientId,
                    TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);

                if (errors.Any())
                    throw new Exception(errors.First().ToString());

                Command cmd = new Command("Get-MsolDomainVerificationDNS");
                cmd.Parameters.Add("DomainName", domainName);
                cmd.Parameters.Add("TenantId", settings.TenantId.Value);

                var result = _runspaceHelper.ExecuteShellCommand(runspace, cmd, false, out errors).FirstOrDefault();

                if (errors.Any() || result == null)
                {
                    foreach (var error in errors)
                        Log.WriteError(error.ToString());
                    return null;
                }

                // Value keeps only the part of Label before the first dot; for example a Label of
                // abc.example.org gives abc. Ttl is turned into its string form.
                return new O365DomainVerificationDns
                {
                    Value = _runspaceHelper.GetPSObjectProperty(result, "Label").ToString().Split('.').FirstOrDefault(),
                    Ttl = _runspaceHelper.GetPSObjectProperty(result, "Ttl").ToString(),
                };
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw Throw(ex);
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);
                Log.WriteEnd("GetO365DomainVerificationDns");
            }
        }

        /// <summary>
        /// Confirms ownership of a domain with Confirm-MsolDomain, skipping the call when the
        /// domain is already verified. Missing credentials or domain name are reported through the
        /// result.
        /// </summary>
        public ResultObject VerifyO365Domain(OrganizationO365Settings settings, string domainName)
        {
            Log.WriteStart("VerifyO365Domain");
            Log.WriteInfo("Domain: {0}", domainName);

            var result = new ResultObject { IsSuccess = true };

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

            if (string.IsNullOrEmpty(domainName))
            {
                result.AddError(new NullReferenceException("domainName").Message);
                return result;
            }

            // GetO365Domain opens and closes its own runspace, and it is called outside this
            // method's try, so exceptions it throws reach the caller without being logged here.
            var domainInfo = GetO365Domain(settings, domainName);
            // A domain whose Status is true is already verified, so success is returned without
            // confirming again. A null from GetO365Domain, whether from a missing domain or a
            // failed lookup, falls through to the confirmation attempt.
            if (domainInfo != null && domainInfo.Status)
            {
                return result;
            }

            Runspace runspace = null;
            try
            {
                runspace = _runspaceHelper.OpenRunspace();

                object[] errors;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors, TalleRexApplicationClientId,
                    TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);

                AddErrors(result, errors);
                // Here the errors array itself is checked instead of IsSuccess; either way no
                // cmdlet runs after a failed connection.
                if (errors.Any())
                    return result;

                Command cmd = new Command("Confirm-MsolDomain");
                cmd.Parameters.Add("DomainName", domainName);
                cmd.Parameters.Add("TenantId", settings.TenantId.Value);

                // Any error from the confirmation, such as the expected DNS record not being found
                // yet, is returned in the result rather than thrown.
                _runspaceHelper.ExecuteShellCommand(runspace, cmd, false, out errors);
                AddErrors(result, errors);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw Throw(ex);
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);
                Log.WriteEnd("VerifyO365Domain");
            }
        }
    }
}
