/*
 * Implements the server-side user account operations. These cover authentication with lockout and
 * IP checks, password hashing, history and expiry, one-time restore codes, peer and user
 * invitations, status cascades over owned accounts and their packages, peer roles, per-user
 * settings storage, and mail or SMS notifications built from mail templates. All members are
 * static. Most public operations open a TaskManager task, log through it, and close it in a
 * finally block, reading and writing through DataProvider. Named settings groups loaded by
 * GetUserSettings hold the password policy string, mail templates, invitation flags and IP
 * restrictions. Invite links carry an encrypted "username&password" pair that
 * AuthenticateUserWithInviteCode later decrypts and passes to AuthenticateUser.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.Server.Client;
using Twilio.Http;
using TalleRex.EnterpriseServer.Code.Actions;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Common;
using TalleRex.EnterpriseServer.Code.DataHelpers;
using TalleRex.EnterpriseServer.Code.DataProviders.Extensions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.Modules;
using TalleRex.EnterpriseServer.Code.OS;
using TalleRex.EnterpriseServer.Code.Routines;
using TalleRex.EnterpriseServer.Code.Routines.Abstract;
using TalleRex.EnterpriseServer.Code.SDN;
using TalleRex.EnterpriseServer.Code.SharePoint;
using TalleRex.EnterpriseServer.Code.Scheduling.Helper;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.VirtualizationServer2012;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Users.Helpers;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.Core.Extensions;
using TalleRex.Templates;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Code.HostedSolution.Log;
using TalleRex.EnterpriseServer.Library.Log;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.Serializable.Log;
using System.Threading;
using System.Web;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common.Attributes;
using TalleRex.EnterpriseServer.Code.Common.ExecutionResults;
using TalleRex.EnterpriseServer.Code.Common.Settings;
using TalleRex.EnterpriseServer.Code.Users.UserSettingsPolicies.BotPolicy;
using TalleRex.EnterpriseServer.Code.Windows365.API.Contracts.Credentials;
using TalleRex.EnterpriseServer.Code.Windows365.API.Contracts.Users;
using TalleRex.EnterpriseServer.Extensions;
using TalleRex.EnterpriseServer.Library;
using TalleRex.EnterpriseServer.Library.Extensions;
using TalleRex.EnterpriseServer.Library.Settings;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.Serialization.Users;
using Twilio.Rest.Api.V2010.Account;
using Twilio.Types;

namespace TalleRex.EnterpriseServer
{
	public class UserController
	{
		public const int systemPackageId = 1;

		/// <summary>
		/// Starting XML for a user's AdditionalParams when none is stored. AddUserVLan and
		/// DeleteUserVLan parse it and edit the VLan elements under its empty VLans node.
		/// </summary>
		private const string userAdditionalParamsTemplate = "<Params><VLans/></Params>";
		/// <summary>
		/// Prefix of the embedded resource names for built-in mail templates. GetMailTemplate
		/// appends the template name and an extension such as .html, .txt, .sms or .subject.
		/// </summary>
		private const string mailTemplateresourceName = @"TalleRex.EnterpriseServer.Code.MailTemplate.DefaultTemplate.";
		/// <summary>
		/// Suffix placed between the template name and the extension to load the no-changes
		/// variants of a built-in template.
		/// </summary>
		private const string mailTemplateNoChanges = "NoChanges";

        /// <summary>
        /// Shared monitor used only by CheckUserRestoreCode. Sleeping while holding it makes
        /// concurrent secure code checks run one after another, each taking at least two seconds.
        /// </summary>
        private static readonly object lockObj = new object();

        /// <summary>
        /// Uses the internal lookup, which passes no caller id, so the existence test is not
        /// limited by the caller's access scope.
        /// </summary>
        public static bool UserExists(string username)
		{
            return GetUserInternally(username) != null;
		}

        /// <summary>
        /// Reads the branding policy of user 1 under the caller's security context and returns its
        /// LogotypeImageData value.
        /// </summary>
        public static string GetLogotypeImageData()
		{
			return GetUserSettings(1, UserSettings.BRANDING_POLICY)["LogotypeImageData"];
		}

		/// <summary>
		/// Returns 0 on success, ERROR_USER_NO_PASSWORD_SPECIFIED for an account without a stored
		/// password, or the BusinessErrorCodes value of the first failed check. The checks run in a
		/// fixed order: existence, disabled login, IP filter, lockout recalculation, locked out,
		/// password or second factor, password age, cancelled or pending status, peer temporary
		/// password, invitation flag, and external-login requirement. The last login time is
		/// written only after all of them pass. A null twoFactorWasCorrect means no second factor
		/// was checked.
		/// </summary>
		public static int AuthenticateUser(string username, string password, string ip, bool? twoFactorWasCorrect=null)
		{
            // The task is opened before the try so that the finally block closes it on every early
            // return below as well.
            TaskManager.StartTask("USER", "AUTHENTICATE", username);
            TaskManager.WriteParameter("IP", ip);

            try
            {
                int result = 0;

                // load user
                UserInfoInternal user = GetUserInternally(username);
                if (user == null)
                {
                    TaskManager.WriteWarning("Wrong username");
                    return BusinessErrorCodes.ERROR_USER_WRONG_USERNAME;
                }
                else if (user.LoginStatus == UserLoginStatus.Disabled)
                {
                    TaskManager.WriteWarning("User disabled");
                    return BusinessErrorCodes.ERROR_USER_ACCOUNT_DISABLED;
                }

                // The user's IP list is consulted only when the system-wide ClientIPFilter value
                // parses as true. A missing setting group or a false flag skips the restriction
                // entirely.
                var ClientIPFilterSetting = SystemController.GetSystemSettings(SystemSettings.CLIENT_IP_FILTER_SETTINGS);
                if(ClientIPFilterSetting != null)
                {
                    bool IPFilterEnabled = Utils.ParseBool(ClientIPFilterSetting["ClientIPFilter"], false);
                    if(IPFilterEnabled)
                    {
                        bool hasIPSettings;
                        // A false result rejects the login only when hasIPSettings is true. An
                        // enabled list that splits into no entries returns false with
                        // hasIPSettings false, and that login continues.
                        if (!CheckIPAccessRestrictions(user, ip, out hasIPSettings))
                        {
                            if (hasIPSettings)
                            {
                                TaskManager.WriteWarning("Rejected admin IP");
                                return BusinessErrorCodes.ERROR_REJECTED_IP_ADDRESS;
                            }
                        }
                    }
                }

                // load user settings
                UserSettings settings = GetUserSettings(user.UserId, UserSettings.TALLEREX_POLICY);

                // check if password has expired
                int lockoutFailure = -1;
                // Each value stays -1 unless the user has an enforced policy and the policy string
                // supplies it. The lockout recalculation and the failed-attempt counter then
                // receive -1 when nothing is configured.
                int lockoutDuration = -1;
                int lockoutReset = -1;
                int passwordAge = -1;
                // For enforced-policy users, the stored lockout state is recalculated and the user
                // is reloaded first, so the LockedOut check below sees the status just computed
                // rather than the one read at the start.
                if (user.HasEnforcedPolicy)
                {
                    // get lockout parameters
                    string cynedexPolicy = settings["PasswordPolicy"];
                    if (!string.IsNullOrEmpty(cynedexPolicy))
                    {
                        //  0;   1;   2;   3;   4;   5;    6;     7;     8;     9;    10;    11;    12;     13;     14;     15;    16;     17;     18;     19;     20;              21
                        // {0};{1};{2};{3};{4};{5};{6:N0};{7:N0};{8:N0};{9:N0};{10:N0};{11:N0};{12:N0};{13:N0};{14:N0};{15:N0};{16:N0};{17:N0};{18:N0};{19:N0};{20:N0};OveridedSMSTwoFormType);
                        try
                        {
                            // Positional parsing of the semicolon-separated policy string: part 7
                            // is the failure limit, part 9 the lockout duration and part 10 the
                            // reset window. The password age comes from the index named
                            // PasswordNotifyDaysBeforeExpiry. -1 is the fallback passed to
                            // Utils.GetPartsValueSafe for each.
                            string[] parts = cynedexPolicy.Split(';');
                            lockoutFailure = Utils.GetPartsValueSafe<int>(parts, 7, -1);	// lockout failures
                            lockoutReset = Utils.GetPartsValueSafe<int>(parts, 10, -1);	// lockout reset after
                            lockoutDuration = Utils.GetPartsValueSafe<int>(parts, 9, -1);	// lockout duration
                            passwordAge = Utils.GetPartsValueSafe<int>(parts, OrganizationSettingsIndex.PasswordNotifyDaysBeforeExpiry, -1);	// password age
                        }
                        catch (Exception ex)
                        {
                            // A malformed policy string is logged but does not block the login.
                            // The lockout values keep whatever had been assigned before the
                            // exception.
                            TaskManager.WriteError(ex, "Error getting Password Policy from TalleRex Policy");
                        }
                    }

                    // recalc user lockout
                    DataProvider.RecalcUserLockout(user.UserId, lockoutDuration, lockoutFailure, lockoutReset);

                    // reload user
                    user = GetUserInternally(username);
                }

                // check login status
                if (user.LoginStatus == UserLoginStatus.LockedOut)
                {
                    TaskManager.WriteWarning("User locked out");
                    return BusinessErrorCodes.ERROR_USER_ACCOUNT_LOCKED;
                }

                // check password
                if (!string.IsNullOrEmpty(user.Password))
                {
                    // A second factor reported as false fails here even when the password matches,
                    // and it takes the same path as a wrong password, including the failed-attempt
                    // counter. Accounts with an empty stored password skip this block.
                    if ((twoFactorWasCorrect.HasValue && !twoFactorWasCorrect.Value) || !CryptoUtils.VerifyPassword(password, user))
                    {
                        // update failed login attempts
                        if (lockoutFailure >= 0 && user.HasEnforcedPolicy)
                        {
                            // update
                            DataProvider.UpdateUserFailedLoginAttempt(user.UserId, lockoutFailure, false);
                        }

                        // The failed attempt is recorded only when a failure limit of 0 or more
                        // was parsed and the policy is enforced, and it is written before the
                        // error code is returned.
                        TaskManager.WriteWarning("Wrong password");
                        return BusinessErrorCodes.ERROR_USER_WRONG_PASSWORD;
                    }
                }

                if (user.HasEnforcedPolicy)
                {
                    // PasswordNeverExpires is a separate settings group. It overrides the age
                    // check only when that group actually holds values.
                    var passwordNeverExpiresSetting = GetUserSettings(user.UserId, UserSettings.PasswordNeverExpires);
                    bool passwordNeverExpires = false;
                    if (passwordNeverExpiresSetting?.SettingsArray != null)
                    {
                        passwordNeverExpires = passwordNeverExpiresSetting.GetBool(UserSettings.PasswordNeverExpires);
                    }
                    // Expiry example: with passwordAge 90 and the password changed on day 0, a
                    // login on day 91 gets ERROR_PASSWORD_EXPIRED unless PasswordNeverExpires is
                    // set. An age of 0 or -1 disables the check.
                    if (passwordAge > 0)
                    {
                        // check password age
                        if (user.PasswordChanged.Value.AddDays(passwordAge) < DateTime.Now && !passwordNeverExpires)
                        {
                            return BusinessErrorCodes.ERROR_PASSWORD_EXPIRED;
                        }
                    }
                }

                // check if account active
                if (user.Status == UserStatus.Cancelled)
                {
                    TaskManager.WriteWarning("Account cancelled");
                    return BusinessErrorCodes.ERROR_USER_ACCOUNT_CANCELLED;
                }
                if (user.Status == UserStatus.Pending)
                {
                    TaskManager.WriteWarning("Account pending");
                    return BusinessErrorCodes.ERROR_USER_ACCOUNT_PENDING;
                }

                // A non-empty PEER_SET_TEMP_PASSWORD flag means the peer still holds a temporary
                // password from an invitation or reset. The login then answers
                // ERROR_USER_MUST_CHANGE_PASSWORD while a peer invitation row exists, or
                // ERROR_PEER_INVITATION_IS_NOT_EXIST when it does not. ChangePeerPassword and
                // ChangePeerPasswordAfterReset clear the flag.
                if(user.IsPeer && !String.IsNullOrEmpty(GetUserSettings(user.UserId, UserSettings.PEER_SET_TEMP_PASSWORD)[UserSettings.PEER_SET_TEMP_PASSWORD]))
                {
	                var invite = GetPeerInvitationByUserId(user.UserId);
	                if (invite == null)
	                    return BusinessErrorCodes.ERROR_PEER_INVITATION_IS_NOT_EXIST;
	                return BusinessErrorCodes.ERROR_USER_MUST_CHANGE_PASSWORD;
                }

                // When USER_INVITATION_SENT is set, the UserInvitations table decides the outcome.
                // A row for the user returns ERROR_USER_INVITATION_IS_NOT_EXIST; no row clears the
                // flag and the login continues.
                var rv = GetUserSettings(user.UserId, UserSettings.USER_INVITATION_SENT);
                if (!String.IsNullOrEmpty(rv[UserSettings.USER_INVITATION_SENT]))
                {
	                using (EnterpriseServerContext db = new EnterpriseServerContext())
	                {
		                var invitation = db.UserInvitations.FirstOrDefault(i => i.UserId == user.Id);
		                if (invitation!=null)
		                {
			                return BusinessErrorCodes.ERROR_USER_INVITATION_IS_NOT_EXIST;
		                }
		                else
		                {
			                UpdateUserInvitedSetting(user.Id, null);
		                }
	                }
                }

                //безвходная учетка
                if (user.RequireExternalLogin)
                {
                    // An account that requires external login accepts only a password that
                    // ExternalLoginUtils recognises as an external-login value. The two codes
                    // returned here are negated, and which one is returned depends on whether the
                    // user already has a linked external identity.
                    if (!ExternalLoginUtils.IsExternalLogin(password))
                    {
                        if (AnyExternalLoginIdentity(user.UserId))
                        {
                            return -BusinessErrorCodes.ERROR_ONLY_EXTERNAL_LOGIN;
                        }
                        return -BusinessErrorCodes.ERROR_REQUIRE_EXTERNAL_LOGIN;
                    }
                }

                // update last login time
                DataProvider.SetUserLastLogin(user.Id);

                // return special code if user has no password
                result = string.IsNullOrEmpty(user.Password) ? BusinessErrorCodes.ERROR_USER_NO_PASSWORD_SPECIFIED : result;

                // The last login has already been recorded at this point, so an account without a
                // stored password also counts as logged in when its special code is returned.
                return result;
            }
            catch (Exception ex)
            {
                // Unexpected errors are logged on the task and rethrown as the exception
                // WriteError returns. The same pattern is used throughout this class.
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Returns true when the login may proceed: restrictions are disabled or empty, or the
        /// remote address falls inside one listed network. Peers read the setting with inheritance
        /// from their owner; other users read only values stored on themselves. hasipentries
        /// reports whether any entry text existed, which AuthenticateUser uses to decide whether a
        /// false result rejects the login.
        /// </summary>
        private static bool CheckIPAccessRestrictions(UserInfoInternal user, string remoteIP, out bool hasipentries)
        {
            bool result = false;
            bool ipMatchesRestriction = false;
            hasipentries = false;
            UserSettings settings = null;
            try
            {
                if (user.IsPeer)
                {
                    settings = GetUserSettings(user.UserId, UserSettings.TALLEREX_IP_RESTRICTIONS);
                }
                else
                {
                    settings = GetUserSettingsNotInherited(user.UserId, UserSettings.TALLEREX_IP_RESTRICTIONS);
                }

                // bool.Parse throws on any text other than true or false. A missing value is read
                // as false.
                bool enabled = bool.Parse(settings["PortalIPAddressRestrictionsEnabled"] ?? "false");
                if (enabled && settings.SettingsArray != null && settings.SettingsArray.Length > 0 && !string.IsNullOrEmpty(settings["PortalIPAddressRestrictions"]))
                {
                    string ipRestrictions = settings["PortalIPAddressRestrictions"];
                    // Check IP access restrictions
                    if (!string.IsNullOrEmpty(ipRestrictions))
                    {
                        //split the string by comma, cleaning up new lines and returns and import
                        char[] splitOn = { ',', '\n', '\r' };
                        // Entries may be separated by commas or line breaks, so a list typed one
                        // per line and a comma-separated list both work. Empty pieces are dropped.
                        string[] ipAddresses = ipRestrictions.Split(splitOn, StringSplitOptions.RemoveEmptyEntries);

                        if (ipAddresses.Length > 0)
                        {
                            hasipentries = true;
                            // The remote address becomes a single-host network through dCheckIP.
                            // This parse sits outside the inner try, so an unparsable remote
                            // address throws out of the method.
                            var ip = System.Net.IPNetwork.Parse(dCheckIP(remoteIP));
                            try
                            {
                                foreach (string ipaddress in ipAddresses)
                                {
                                    System.Net.IPNetwork network;
                                    try
                                    {
                                        // An entry that does not parse is skipped, so one bad line
                                        // does not disable the rest of the list. The loop stops at
                                        // the first network that contains the address.
                                        network = System.Net.IPNetwork.Parse(dCheckIP(ipaddress));
                                    }
                                    catch (Exception)
                                    {
                                        //IP Address invalid, ignore this entry
                                        continue;
                                    }
                                    ipMatchesRestriction = network.Contains(ip);
                                    if (ipMatchesRestriction)
                                    {
                                        break;
                                    }
                                }

                                if (ipMatchesRestriction)
                                {
                                    result = true;
                                }
                            }
                            catch (Exception)
                            {
                                //IP Address invalid, ignore the restriction
                            }
                        }
                    }
                }
                else
                {
                    result = true; // if no restrictions then carry on.
                }
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }
        /// <summary>
        /// Adds a host prefix so IPNetwork.Parse accepts a bare address. A value containing a dot
        /// gets /32, a value containing a colon gets /128, and a value that already has a slash, or
        /// has neither separator, is returned unchanged.
        /// </summary>
        private static string dCheckIP(string ipaddress)
        {
            string result = ipaddress;
            if (!result.Contains(@"/"))
            {
                if (result.Contains(@"."))
                {
                    result = ipaddress + "/32";
                }
                else if (result.Contains(@":"))
                {
                    result = ipaddress + "/128";
                }
            }
            return result;
        }
        /// <summary>
        /// Decrypts an invite code made by GenerateInviteCode or GeneratePeerResetUrl and
        /// authenticates with the credentials inside it. The decrypted username and password are
        /// returned together with the result code. An empty decryption result gives
        /// ERROR_USER_INVITATION_CODE_IS_UNCORRECT without calling AuthenticateUser.
        /// </summary>
        public static TalleRex.EnterpriseServer.Base.Users.UserAuth AuthenticateUserWithInviteCode(string ip, string inviteCode, bool? twoFactorWasCorrect = null)
        {
            TaskManager.StartTask("USER", "AUTHENTICATE_WITH_INVITE_CODE");
            
            try
            {
                var authModel = CryptoUtils.Decrypt(inviteCode);
                if (String.IsNullOrEmpty(authModel))
                {
                    TaskManager.WriteWarning("User credentials not found");
	                return new TalleRex.EnterpriseServer.Base.Users.UserAuth { AuthResult = BusinessErrorCodes.ERROR_USER_INVITATION_CODE_IS_UNCORRECT };
                }

                // Only parts 0 and 1 are used, so the extra "peerreset" part appended by
                // GeneratePeerResetUrl has no effect here.
                var credentials = authModel.Split('&');
                string username = credentials[0];
                string password = credentials[1];

                var result = AuthenticateUser(username, password, ip, twoFactorWasCorrect);
                return new TalleRex.EnterpriseServer.Base.Users.UserAuth
                {
	                AuthResult = result,
					Username = username,
					Password = password
                };
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }

        }

		/// <summary>
		/// Returns null for an unknown user or a wrong password. A user with no stored password is
		/// returned without any check. In both returned cases PasswordHash is copied from the
		/// internal record.
		/// </summary>
		public static UserInfo GetUserByUsernamePassword(string username, string password, string ip)
		{
			TaskManager.StartTask("USER", "GET_BY_USERNAME_PASSWORD", username);
			TaskManager.WriteParameter("IP", ip);

			try
			{
				UserInfoInternal user = GetUserInternally(username);
				if (user == null)
				{
					TaskManager.WriteWarning("Account not found");
					return null;
				}

				// return special code if user has no password
				if (String.IsNullOrEmpty(user.Password))
				{
                    return new UserInfo(user) { PasswordHash = user.Password };
				}
			    else
			    {
			        if (!CryptoUtils.VerifyPassword(password, user))
			        {
			            return null;
			        }
			    }

				return new UserInfo(user) { PasswordHash = user.Password };
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}

		}

        /// <summary>
        /// True only when the policy option to override SMS two-factor for Microsoft MFA users is
        /// on, the user has an Azure Active Directory external identity, and
        /// MicrosoftOnlineServicesController reports MFA as enabled for it.
        /// </summary>
        public static bool IsExternalLoginMfaEnabled(int userId)
        {
            var activatedAsDefault =
                GetOverideSMSTwoFormIfUserHasMicrosoftMFA(userId);

            if (activatedAsDefault == false)
            {
                return false;
            }

            var externalLoginIdentity = GetExternalLoginIdentity(ExternalLoginType.AzureAcitveDirectory, userId);

            return externalLoginIdentity == null ? false : MicrosoftOnlineServicesController.IsMfaEnabled(externalLoginIdentity);
        }

        /// <summary>
        /// Lookup without a password check. Unlike GetUserByUsernamePassword, it does not copy the
        /// password hash into the result.
        /// </summary>
        public static UserInfo GetUserByUsername(string username, string ip)
		{
			TaskManager.StartTask("USER", "GET_BY_USERNAME", username);
			TaskManager.WriteParameter("IP", ip);

			try
			{
				UserInfoInternal user = GetUserInternally(username);
				if (user == null)
				{
					TaskManager.WriteWarning("Account not found");
					return null;
				}

				return new UserInfo(user);
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

        /// <summary>
        /// Wrapped in a task so the request IP is logged together with the first-install check.
        /// </summary>
        public static bool IsFirstInstall(string ip)
        {
            TaskManager.StartTask("USER", "CHECK_FIRST_INSTALL");
           
            TaskManager.WriteParameter("IP", ip);

            try
            {
                return DataProvider.CheckFirstInstall();

            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Stores only a hash made by CryptoUtils.CreateCodeHash; a null or empty token writes
        /// null. The user is read before StartTask because its name and id label the task.
        /// </summary>
        public static void ChangeUserTwoFactorToken(int userId, string twoFactorToken)
        {
            var user = GetUserInternally(userId);

            TaskManager.StartTask("USER", "CHANGE_TWO_FACTOR_TOKEN", user.Username, user.UserId);

            try
            {
                string hash = string.IsNullOrEmpty(twoFactorToken) ? null : CryptoUtils.CreateCodeHash(twoFactorToken);
                DataProvider.ChangeUserTwoFactorToken(userId, hash);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Compares the supplied token with the hash saved by ChangeUserTwoFactorToken, and returns
        /// false for an unknown username.
        /// </summary>
        public static bool VerifyUserTwoFactorToken(string username, string password, string ip, string twoFactorToken)
        {
            TaskManager.StartTask("USER", "GET_BY_USERNAME_PASSWORD", username);
            TaskManager.WriteParameter("IP", ip);

            try
            {
                UserInfoInternal user = GetUserInternally(username);
                if (user == null)
                {
                    TaskManager.WriteWarning("Account not found");
                    return false;
                }

                return CryptoUtils.VerifyCode(twoFactorToken, user.TwoFactorToken);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Logging wrapper that delegates to the overload, using the same user both for settings
        /// and as the recipient.
        /// </summary>
        public static void SendPeerTwoFactorEmail(UserInfo user, string code)
        {
	        TaskManager.StartTask("USER", "SEND_PEER_TWO_FACTOR_LETTER", user.UserName);
	        try
	        {
		        TaskManager.Write("Owner ID : " + user.OwnerId);
		        TaskManager.Write("User : " + user.UserName);
				SendPeerTwoFactorEmail(user.UserId, user, code);
			}
			catch (Exception exception)
	        {
		        throw TaskManager.WriteError(exception);
	        }
	        finally
	        {
		        TaskManager.CompleteTask();
	        }
        }

		/// <summary>
		/// settingUserId selects whose PEER_TWO_FACTOR_CODE_LETTER template, model settings and
		/// mail CSS apply. templateUser supplies the recipient address, the HTML or text choice,
		/// and the provider title and logo. Only the body is evaluated against the model; the
		/// subject is sent as stored.
		/// </summary>
		public static void SendPeerTwoFactorEmail(int settingUserId, UserInfo templateUser, string code)
		{
			var model = PeerTwoFactorCodeLetterExtension.GetModel(settingUserId, templateUser, code);

			MailTemplateItem template = GetMailTemplate(settingUserId, MailTemplate.MailTemplateType.PEER_TWO_FACTOR_CODE_LETTER);
			string from = template.From;
			string subject = template.Subject;
			var isHtmlMail = templateUser.HtmlMail;
			string body = isHtmlMail ? template.HtmlBody : template.TextBody;
			MailPriority priority = template.Priority;
			string cc = template.CC;

			var templateHashtable = model.GetTemplateHashtable();
			templateHashtable.AddProviderTitle(templateUser.Id);
			templateHashtable.AddLogoUrl(templateUser.Id);

			body = PackageController.EvaluateTemplate(body, templateHashtable);

			TaskManager.Write("MailTo : " + templateUser.Email);

			var global = GetUserGlobalMailCSSSettings(settingUserId);
			MailHelper.SendMessage(from, templateUser.Email, cc, subject, body, global, priority, isHtmlMail);
		}

        /// <summary>
        /// Send sms notification with TalleRex policy two factor code
        /// </summary>
        /// <param name="user">User which two factor policy changed</param>
        /// <param name="code">Auto generated two factor code</param>
		public static void SendPeerTwoFactorCodeSms(UserInfo user, string code)
        {
			TaskManager.StartTask("USER", "SEND_PEER_TWO_FACTOR_CODE");
	        try
	        {
		        TaskManager.Write("User ID : " + user.UserId);
		        TaskManager.Write("User Name : " + user.UserName);
				SendPeerTwoFactorCodeSms(user.UserId, user, code);
			}
			catch (Exception exception)
	        {
		        throw TaskManager.WriteError(exception);
	        }
	        finally
	        {
		        TaskManager.CompleteTask();
	        }
        }

		/// <summary>
		/// Sends to the user's SecondaryPhone and throws when it is empty. The body is the model's
		/// TwoFactorCodeSmsBody setting when that is non-blank, otherwise the template's SmsBody.
		/// Provider title and logo are resolved for settingUserId here, while the e-mail overload
		/// uses templateUser.Id.
		/// </summary>
		public static void SendPeerTwoFactorCodeSms(int settingUserId, UserInfo templateUser, string code)
        {
	        string phoneTo = templateUser.SecondaryPhone;
			if (String.IsNullOrEmpty(phoneTo))
	        {
                throw new Exception("User's mobile phone is empty");
	        }
	        TaskManager.Write("SmsTo : " + phoneTo);

	        MailTemplateItem template = GetMailTemplate(settingUserId, MailTemplate.MailTemplateType.PEER_TWO_FACTOR_CODE_LETTER);
	        
			var model = PeerTwoFactorCodeLetterExtension.GetModel(settingUserId, templateUser, code);
			string body = model.Settings[MailTemplate.MailSettingsItem.TwoFactorCodeSmsBody.ToString()];
	        if (String.IsNullOrWhiteSpace(body))
	        {
		        body = template.SmsBody;
	        }
	        var templateHashtable = model.GetTemplateHashtable();
	        templateHashtable.AddProviderTitle(settingUserId);
	        templateHashtable.AddLogoUrl(settingUserId);
			body = PackageController.EvaluateTemplate(body, templateHashtable);

            var smsMessage = OrganizationController.SendSms(phoneTo, body,templateUser.Country);
			
			// A Twilio message in Failed or Undelivered state becomes an exception carrying
			// Twilio's error text when present, or else the status and error code. Any other
			// status counts as sent and is only logged with its sid.
			if (smsMessage.Status == MessageResource.StatusEnum.Failed || smsMessage.Status == MessageResource.StatusEnum.Undelivered)
			{
				if (!String.IsNullOrEmpty(smsMessage.ErrorMessage))
				{
					throw new Exception(smsMessage.ErrorMessage);
				}
				throw new Exception("Unknown exception from Twilio.Rest.Api.V2010.Account.MessageResource.Create." +
				                    $" Status - {smsMessage.Status}." +
				                    $" ErrorCode - {smsMessage.ErrorCode}.");
			}
	        TaskManager.Write($"Twilio status : {smsMessage.Status}");
			TaskManager.Write("Twilio sid : " + smsMessage.Sid);
        }

        /// <summary>
        /// Errors are logged and not rethrown, so a failed send does not reach the caller. A null
        /// PasswordChanged builds the model with the current UTC time.
        /// </summary>
        public static void SendPeerPasswordExpirationEmail(UserInfo user, int passwordAge)
		{
			TaskManager.StartTask("ORGANIZATION", "SEND_PEER_PASSWORD_EXPIRATION_LETTER", user.UserName);

			DateTime passwordChanged = user.PasswordChanged.HasValue ? user.PasswordChanged.Value : DateTime.UtcNow;

			// The reset link comes from the system account settings and is null when that settings
			// group is missing.
			string passwordResetLink = SystemController.GetSystemSettings(SystemSettings.ACCOUNT_SETTINGS)?[AccountSettings.AccountResetPasswordLink];

			var model = user.GetModel(passwordChanged, passwordAge, passwordResetLink);

			MailTemplateItem template = GetMailTemplate(user.Id, MailTemplate.MailTemplateType.PEER_PASSWORD_EXPIRATION_LETTER);
			try
			{

				var from = template.From;
				var subject = template.Subject;
				var isHtmlMail = user.HtmlMail;
				var body = isHtmlMail ? template.HtmlBody : template.TextBody;
				

				string cc = template.CC;
				int noitificationDays = template.NoitificationDays;

				// Timing example: with a policy expiry of 90 days and NoitificationDays 10,
				// GetDaysAfterWhichNotify returns 80. A password changed 70 days ago is then
				// skipped, and one changed 85 days ago is mailed. When notifications are off that
				// method returns -1, the computed date is already past, and the letter still goes
				// out.
				if (noitificationDays > 0)
				{
					int daysAfterWhichNotify = GetDaysAfterWhichNotify(user.UserId, noitificationDays);
					if (user.PasswordChanged.Value.AddDays(daysAfterWhichNotify) > DateTime.Now)
					{
						TaskManager.Write("Mail Template Notification Days says do not send notification");
						return;
					}
				}
				MailPriority priority = template.Priority;

				var templateHashtable = model.GetTemplateHashtable();
				templateHashtable.AddProviderTitle(user.Id);
				templateHashtable.AddLogoUrl(user.Id);
				body = PackageController.EvaluateTemplate(body, templateHashtable);

				TaskManager.Write("Owner ID : " + user.OwnerId);
				TaskManager.Write("User : " + user.UserName);
				TaskManager.Write("MailTo : " + user.Email);

				// A user without an e-mail address ends the task with a warning instead of a send
				// attempt, after the body has already been evaluated.
				if (String.IsNullOrEmpty(user.Email))
				{
					TaskManager.WriteWarning("WARNING: User do not have Email");
					return;
				}

                var global = GetUserGlobalMailCSSSettings(user.UserId);
				MailHelper.SendMessage(from, user.Email, cc, subject, body, global, priority, isHtmlMail);
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// The HTML or text choice follows model.Owner.HtmlMail rather than the user's own flag.
		/// Failures are rethrown, but ChangeUserPassword catches them, so a failed notice does not
		/// undo a password change.
		/// </summary>
		public static void SendPeerPasswordChangedEmail(UserInfo user)
		{
			TaskManager.StartTask("ORGANIZATION", "SEND_PEER_PASSWORD_CHANGED_LETTER", user.UserName);

			try
			{
				var model = user.GetModel();
				var templateHashtable = model.GetTemplateHashtable();
				MailTemplateItem template = GetMailTemplate(user.Id, MailTemplate.MailTemplateType.PEER_PASSWORD_CHANGED_LETTER);
				var from = template.From;
				var subject = template.Subject;
				var isHtml = model.Owner.HtmlMail;
				var body = isHtml ? template.HtmlBody : template.TextBody;
				string cc = template.CC;
				MailPriority priority = template.Priority;
				templateHashtable.AddProviderTitle(user.Id);
				templateHashtable.AddLogoUrl(user.Id);
				body = PackageController.EvaluateTemplate(body, templateHashtable);
				TaskManager.Write("Owner ID : " + user.OwnerId);
				TaskManager.Write("User : " + user.UserName);
				TaskManager.Write("MailTo : " + user.Email);

                var global = GetUserGlobalMailCSSSettings(user.UserId);
				MailHelper.SendMessage(from, user.Email, cc, subject, body, global, priority, isHtml);
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Resolves the login through WebDevLoginMessageExtension and mails the matching user about
		/// a failed attempt from ip. The mail is always HTML, with both subject and body evaluated.
		/// This template's Enable flag is not checked, and errors are logged rather than rethrown.
		/// </summary>
		public static void SendLoginFailEmailNotification(string login, string ip)
		{
			TaskManager.StartTask("User", "SendLoginFailEmailNotification", login);
			TaskManager.WriteParameter("IP", ip);
			try
			{
			    var model = WebDevLoginMessageExtension.GetModel(login, ip);
				if (model == null)
				{
					TaskManager.WriteWarning("User not found: " + login + ".");
					return;
				}

                MailTemplateItem template = GetMailTemplate(model.User.UserId,
					MailTemplate.MailTemplateType.WEB_DEV_LOGIN_FAIL_MESSAGE);

				var templateHashtable = model.GetTemplateHashtable();

				TaskManager.WriteParameter("Whois", model.Whois);

				var body = template.HtmlBody;
				var subject = template.Subject;
				var from = template.From;
				var cc = template.CC;

				var processedBody = PackageController.EvaluateTemplate(body, templateHashtable);
				var processedSubject = PackageController.EvaluateTemplate(subject, templateHashtable);

				var global = GetUserGlobalMailCSSSettings(model.User.Id);
				MailHelper.SendMessage(from, model.User.Email, cc, processedSubject, processedBody, global, template.Priority, true);
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

        /// <summary>
        /// Same flow as the failure notice, but it honours the template's Enable flag and returns
        /// before sending when the flag is off.
        /// </summary>
        public static void SendLoginSuccessEmailNotification(string login, string ip)
        {
            TaskManager.StartTask("User", "SendLoginSuccessEmailNotification", login);
            TaskManager.WriteParameter("IP", ip);
            try
            {
                var model = WebDevLoginMessageExtension.GetModel(login, ip);
                if (model == null)
                {
                    TaskManager.WriteWarning("User not found: " + login + ".");
                    return;
                }

                MailTemplateItem template = GetMailTemplate(model.User.UserId,
                    MailTemplate.MailTemplateType.WEB_DEV_LOGIN_SUCCESS_MESSAGE);

                var templateHashtable = model.GetTemplateHashtable();

                TaskManager.WriteParameter("Whois", model.Whois);

                var enabled = template.Enable;
                var body = template.HtmlBody;
                var subject = template.Subject;
                var from = template.From;
                var cc = template.CC;

                if (!enabled)
                {
                    TaskManager.Write("Mail Template is disabled");
                    return;
                }

                var processedBody = PackageController.EvaluateTemplate(body, templateHashtable);
                var processedSubject = PackageController.EvaluateTemplate(subject, templateHashtable);

                var global = GetUserGlobalMailCSSSettings(model.User.Id);
                MailHelper.SendMessage(from, model.User.Email, cc, processedSubject, processedBody, global, template.Priority, true);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }


        /// <summary>
        /// Uses user 1's MANY_USERNAMES_LOGIN_FAIL_MESSAGE template and sends to the User of the
        /// model built from the attempted names. A disabled template sends nothing, and errors are
        /// only logged.
        /// </summary>
        public static void SendManyUsernamesLoginFailEmailNotification(string[] loginNames, string ip)
        {
            TaskManager.StartTask("User", "SendLoginSuccessEmailNotification");
            TaskManager.WriteParameter("IP", ip);

            try
            {
                MailTemplateItem template = GetMailTemplate(1,
                    MailTemplate.MailTemplateType.MANY_USERNAMES_LOGIN_FAIL_MESSAGE);

                var model = ManyUsernamesLoginMessageExtension.GetModel(loginNames, ip);
              
                var templateHashtable = model.GetTemplateHashtable();

                var enabled = template.Enable;
                var body = template.HtmlBody;
                var subject = template.Subject;
                var from = template.From;
                var cc = template.CC;

                if (!enabled)
                {
                    TaskManager.Write("Mail Template is disabled");
                    return;
                }

                var processedBody = PackageController.EvaluateTemplate(body, templateHashtable);
                var processedSubject = PackageController.EvaluateTemplate(subject, templateHashtable);

                var global = GetUserGlobalMailCSSSettings(model.User.Id);
                MailHelper.SendMessage(from, model.User.Email, cc, processedSubject, processedBody, global, template.Priority, true);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Password age from the user's policy string, read with the user as its own security
        /// context. It is 0 when the part is missing.
        /// </summary>
        public static int GetPasswordAge(int userId)
        {
            var parts = GetCynedexPolicyParts(userId);
	        return Utils.GetPartsValueSafe<int>(parts, OrganizationSettingsIndex.PasswordNotifyDaysBeforeExpiry, 0);	// password age
        }

        /// <summary>
        /// Days after a password change at which the expiry notice becomes due, or -1 when
        /// notifications are off or the expiry or send-after values are not positive. Example:
        /// expiry 90 and send-after 14 give 76; passing mailTemplateNotificationDays 10 gives 80
        /// instead. The result is never below 0, so 100 gives 0.
        /// </summary>
        public static int GetDaysAfterWhichNotify(int userId, int mailTemplateNotificationDays=-1)
	    {
		    var parts = GetCynedexPolicyParts(userId);
		    var sendNotification = Utils.GetPartsValueSafe<bool>(parts, OrganizationSettingsIndex.PasswordIfExpiredSendNotification, false);
		    var sendNotificationAfterDays = Utils.GetPartsValueSafe<int>(parts, OrganizationSettingsIndex.PasswordIfExpiredSendNotificationAfterDays, 0);
		    var passwordExpirationInDays = Utils.GetPartsValueSafe<int>(parts, OrganizationSettingsIndex.PasswordNotifyDaysBeforeExpiry, 0);
            if (sendNotification == false || passwordExpirationInDays <= 0 || sendNotificationAfterDays <= 0)
            {
                return -1;
            }
            if (mailTemplateNotificationDays == -1)
            {
                return Math.Max(passwordExpirationInDays - sendNotificationAfterDays, 0);
            }
            return Math.Max(passwordExpirationInDays - mailTemplateNotificationDays, 0);
	    }

	    /// <summary>
	    /// Returns the whole expiry period under the same enabling conditions as
	    /// GetDaysAfterWhichNotify, or -1 when they fail. The send-after value only takes part in
	    /// that condition.
	    /// </summary>
	    public static int GetDaysAfterWhichDoNotNotify(int userId)
	    {
		    var parts = GetCynedexPolicyParts(userId);
		    var sendNotification = Utils.GetPartsValueSafe<bool>(parts, OrganizationSettingsIndex.PasswordIfExpiredSendNotification, false);
		    var sendNotificationAfterDays = Utils.GetPartsValueSafe<int>(parts, OrganizationSettingsIndex.PasswordIfExpiredSendNotificationAfterDays, 0);
		    var passwordExpirationInDays = Utils.GetPartsValueSafe<int>(parts, OrganizationSettingsIndex.PasswordNotifyDaysBeforeExpiry, 0);
            if (sendNotification == false || passwordExpirationInDays <= 0 || sendNotificationAfterDays <= 0)
		    {
			    return -1;
		    }
			return passwordExpirationInDays;
	    }

		/// <summary>
		/// -1 is returned when the policy has no history count. Callers treat only values above 0
		/// as turning history checks on.
		/// </summary>
		public static int GetPasswordHistoryCount(int userId)
		{
			var parts = GetCynedexPolicyParts(userId);

			return Utils.GetPartsValueSafe<int>(parts, OrganizationSettingsIndex.PasswordHistory, -1); // PasswordPolicy.PasswordHistory
		}

        /// <summary>
        /// Falls back to the default life span from OrganizationDefaultPasswordSettings.
        /// CheckUserRestoreCode reads the value as minutes.
        /// </summary>
        public static int GetResetCodeLifeSpan(int userId)
        {
            var parts = GetCynedexPolicyParts(userId);
            return Utils.GetPartsValueSafe<int>(parts, OrganizationSettingsIndex.PasswordResetCodeLifeSpan, TalleRex.EnterpriseServer.Base.Users.OrganizationDefaultPasswordSettings.ResetCodeLifeSpan); // PasswordPolicy.ResetCodeLifeSpan
        }

        public static bool GetOverideSMSTwoFormIfUserHasMicrosoftMFA(int userId)
        {
            var parts = GetCynedexPolicyParts(userId);

            return Utils.GetPartsValueSafe<bool>(parts, OrganizationSettingsIndex.OveridedSMSTwoFormIfUserHasAzureMFA, TalleRex.EnterpriseServer.Base.Users.OrganizationDefaultPasswordSettings.OverideSMSTwoFormIfUserHasMicrosoftMFA); // PasswordPolicy.OverideSMSTwoFormIfUserHasMicrosoftMFA
        }

        /// <summary>
        /// Loads TALLEREX_POLICY with the user as its own security context and splits
        /// PasswordPolicy on ';'. An absent policy logs a warning and returns null, which every
        /// caller passes straight to Utils.GetPartsValueSafe.
        /// </summary>
        private static string[] GetCynedexPolicyParts(int userId)
	    {
			var xml = GetUserSettings(userId, userId, UserSettings.TALLEREX_POLICY);
		    var passwordPolicy = xml?["PasswordPolicy"];

            if (passwordPolicy == null)
            {
                TaskManager.WriteWarning($"ERROR. TalleRexPolicy is null for user {userId}");
            }

			return passwordPolicy?.Split(';');
	    }

		/// <summary>
		/// Internal lookups pass no caller id, so no access scoping applies. The row still goes
		/// through GetUser(IDataReader) for decryption.
		/// </summary>
		public static UserInfoInternal GetUserByUsernameInternally(string username)
		{
			return GetUser(DataProvider.GetUserByUsernameInternally(username));
		}

		public static UserInfoInternal GetUserInternally(int userId)
		{
			return GetUser(DataProvider.GetUserByIdInternally(userId));
		}

        internal static UserInfoInternal GetUserInternally(string username)
        {
            return GetUser(DataProvider.GetUserByUsernameInternally(username));
        }


		/// <summary>
		/// Scoped lookup: the current security-context user is passed as caller, so the data layer
		/// decides which users are visible.
		/// </summary>
		public static UserInfoInternal GetUser(int userId)
		{
			int callerId = SecurityContext.User.UserId;

			IDataReader reader = DataProvider.GetUserById(callerId, userId);
			return GetUser(reader);
		}

		/// <summary>
		/// Reads the signed-in account with itself as both caller and target.
		/// </summary>
		public static UserInfoInternal GetCurrentLoggedPeer()
		{
			int peerId = SecurityContext.User.UserId;

			IDataReader reader = DataProvider.GetUserById(peerId, peerId);
			return GetUser(reader);
		}

		public static UserInfoInternal GetUser(string username)
		{
			int callerId = SecurityContext.User.UserId;

			IDataReader reader = DataProvider.GetUserByUsername(callerId, username);
			return GetUser(reader);
		}

		/// <summary>
		/// Lookup for holders of the bot API key. The thread principal is switched to user 1 first,
		/// so both the key check and the lookup run as that account. A null or empty key throws,
		/// and so does a key that differs from user 1's BOT_POLICY ApiKey.
		/// </summary>
		public static UserInfoInternal GetUserByEmail(string email, string apiKey)
        {
            SecurityContext.SetThreadPrincipal(1);
            if (string.IsNullOrEmpty(apiKey))
			{
                throw new Exception("Api Key is null");
			}
            UserSettings settings = GetUserSettings(1, 1, UserSettings.BOT_POLICY);
            
            if (settings != null && settings[BotPolicy.ApiKey] == apiKey)
            {
                int callerId = SecurityContext.User.UserId;

                IDataReader reader = DataProvider.GetUserByEmail(callerId, email);
                return GetUser(reader);
            }
            else
            {
                throw new Exception("There is no settings with the specified Api Key");
            }
        }

		/// <summary>
		/// Fills a UserInfoInternal from the reader and post-processes its secrets. With an empty
		/// Salt the stored password is treated as reversibly encrypted and is decrypted; otherwise
		/// it stays a salted hash for CryptoUtils.VerifyPassword. ScreenConnectPassword is always
		/// decrypted, and a null fill result is returned as is.
		/// </summary>
		public static UserInfoInternal GetUser(IDataReader reader)
		{
			UserInfoInternal user = ObjectUtils.FillObjectFromDataReader<UserInfoInternal>(reader);

            if (user != null)
            {
                if (string.IsNullOrEmpty(user.Salt))
                {
                    user.Password = CryptoUtils.Decrypt(user.Password);
                }

                user.ScreenConnectPassword = CryptoUtils.Decrypt(user.ScreenConnectPassword);
            }
            return user;
		}

        public static List<UserInfo> GetUserParents(int userId)
        {
            int callerId = SecurityContext.User.UserId;

            DataSet ds = DataProvider.GetUserParents(callerId, userId);
            List<UserInfo> users = new List<UserInfo>();
            ObjectUtils.FillCollectionFromDataSet(users, ds);

            return users;
        }

        /// <summary>
        /// DeleteUser and UpdateUser call this non-recursively to test whether an account owns
        /// users. ChangeUserStatus calls it recursively to cascade a status change.
        /// </summary>
        public static List<UserInfo> GetUsers(int userId, bool recursive, bool includePeers=false)
        {
            int callerId = SecurityContext.User.UserId;

            DataSet ds = DataProvider.GetUsers(callerId, userId, recursive, includePeers);
            List<UserInfo> users = new List<UserInfo>();
            ObjectUtils.FillCollectionFromDataSet(users, ds);

            return users;
        }

		public static DataSet GetUsersPaged(int userId, string filterColumn, string filterValue,
			int statusId, int roleId, string sortColumn, int startRow, int maximumRows)
		{
			int callerId = SecurityContext.User.UserId;

			return DataProvider.GetUsersPaged(callerId, userId, filterColumn, filterValue,
				statusId, roleId, sortColumn, startRow, maximumRows, false);
		}

		public static DataSet GetUsersPagedRecursive(int userId, string filterColumn, string filterValue,
			int statusId, int roleId, string sortColumn, int startRow, int maximumRows)
		{
			int callerId = SecurityContext.User.UserId;

			return DataProvider.GetUsersPaged(callerId, userId, filterColumn, filterValue,
				statusId, roleId, sortColumn, startRow, maximumRows, true);
		}

		public static DataSet GetUsersSummary(int userId)
		{
			int callerId = SecurityContext.User.UserId;

			return DataProvider.GetUsersSummary(callerId, userId);
		}

		public static DataSet GetUserDomainsPaged(int userId, string filterColumn, string filterValue,
			string sortColumn, int startRow, int maximumRows)
		{
			int callerId = SecurityContext.User.UserId;

			return DataProvider.GetUserDomainsPaged(callerId, userId, filterColumn, filterValue,
				sortColumn, startRow, maximumRows);
		}

		/// <summary>
		/// Converts the DataSet from GetRawUserPeers into UserInfo objects. ChangeUserStatus uses
		/// it to cascade status changes to peers.
		/// </summary>
		public static List<UserInfo> GetUserPeers(int userId)
		{
			DataSet ds = GetRawUserPeers(userId);
			return ObjectUtils.CreateListFromDataSet<UserInfo>(ds);
		}

		public static UserPeerLocationsInfo GetUserPeerLocations(int userId)
		{
			return DataProvider.SelectUserPeerLocations(userId);
		}

		public static DataSet GetRawUserPeers(int userId)
		{
			int callerId = SecurityContext.User.UserId;

			return DataProvider.GetUserPeers(callerId, userId);
		}

		public static DataSet GetRawUsers(int ownerId, bool recursive, bool includePeers=false)
		{
			int callerId = SecurityContext.User.UserId;

			return DataProvider.GetUsers(callerId, ownerId, recursive, includePeers);
		}

        public static DataSet GetResellers()
        {
            return DataProvider.GetResellers();
        }

		/// <summary>
		/// Returns the new user id, or a BusinessErrorCodes value for an empty, invalid or existing
		/// username. The given password, or a generated 25-character one when null, is stored as a
		/// salted hash. ScreenConnectPassword is stored encrypted. Role and e-commerce flags are
		/// adjusted before the insert, photo data is uploaded to obtain file ids, and the first
		/// password is added to history when the policy keeps one.
		/// </summary>
		public static int AddUser(UserInfo user, bool sendLetter, string password, bool isSelfCreatedUser = false, string baseApproveUrl = null)
		{

			// A username containing any of \ / : * ? < > | or a double quote is rejected with the
			// same code as an empty one.
			string regex = @"[\\/:*?<>|""]+";

			// check if login is empty
			if (String.IsNullOrEmpty(user.Username))
				return BusinessErrorCodes.ERROR_USER_SPECIFY_USERNAME;

			// check if username is invalid
			if (Regex.IsMatch(user.Username, regex))
				return BusinessErrorCodes.ERROR_USER_SPECIFY_USERNAME;

			// check if login exists
			if (UserExists(user.Username))
				return BusinessErrorCodes.ERROR_USER_ALREADY_EXISTS;

            // check if administrator
            if (!isSelfCreatedUser && !SecurityContext.User.IsInRole("Administrator") && user.Role == UserRole.Administrator)
                user.Role = UserRole.User;

            // A non-administrator asking for an Administrator gets a plain user instead, except
            // for self-registration. Plain users never keep e-commerce enabled.
            if (user.Role == UserRole.User)
                user.EcommerceEnabled = false;

            // The task starts only after validation, so the early returns above leave no task
            // entry. The photo uploads below run outside the try and are not logged as task
            // errors.
            TaskManager.StartTask("USER", "ADD", user.Username);

            // Base64 photo data without a file id is stored through EcommerceController first, and
            // the returned id is what the insert saves. The file Name is a data-URI header built
            // from the MIME type.
            if ((!user.PhotoFileId.HasValue) && !user.PhotoImageBase64.IsNullOrEmpty())
            {
                var file = new BrilalinFileInfo() { Base64 = user.PhotoImageBase64, Name = $"data:{user.PhotoImageMimeType};base64" };
                user.PhotoFileId = Singleton<EcommerceController>.Inst.AddFile(file);
            }

            if ((!user.ThumbnailFileId.HasValue) && !user.ThumbnailPhotoBase64.IsNullOrEmpty())
            {
                var file = new BrilalinFileInfo() { Base64 = user.ThumbnailPhotoBase64, Name = $"data:{user.ThumbnailPhotoMimeType};base64" };
                user.ThumbnailFileId = Singleton<EcommerceController>.Inst.AddFile(file);
            }

            try
            {
                // The hash length comes from system settings. The same hash and salt are saved on
                // the account and, when history applies, in the first history entry.
                password = password ?? GeneratePassword();
                var pwdHash = CryptoUtils.CreatePasswordHash(password, SystemController.GetPasswordHashLength());

                string encryptedPwd = CryptoUtils.Encrypt(user.ScreenConnectPassword);

                int userId = DataProvider.AddUser(
                        SecurityContext.User.UserId,
                        user.OwnerId,
                        user.RoleId,
                        user.StatusId,
                        user.SubscriberNumber,
                        user.LoginStatusId,
                        user.IsPeer,
                        user.PeerRoleId,
                        user.Comments,
                        user.Username.Trim(),
                        pwdHash.PasswordHash,
                        pwdHash.Salt,
                        user.FirstName,
                        user.LastName,
                        user.Email,
                        user.SecondaryEmail,
                        user.Address,
                        user.City,
                        user.Country,
                        user.State,
                        user.Zip,
                        user.PrimaryPhone,
                        user.SecondaryPhone,
                        user.Fax,
                        user.HtmlMail,
                        user.CompanyName,
                        user.EcommerceEnabled,
                        user.ScreenConnectUserName,
                        encryptedPwd,
                        user.PhotoFileId,
                        user.ThumbnailFileId,
                        user.RequireExternalLogin,
                        isSelfCreatedUser);

                // -1 from the insert means the username is taken, even though UserExists passed
                // moments earlier.
                if (userId == -1)
                {
                    TaskManager.WriteWarning("Account with such username already exists");
                    return BusinessErrorCodes.ERROR_USER_ALREADY_EXISTS;
                }

                // The insert takes no two-factor provider, so a self-created user's
                // TwoFactorProvider is written by a follow-up UpdateUser once the id is known.
                if (isSelfCreatedUser && !String.IsNullOrEmpty(user.TwoFactorProvider))
                {
                    user.UserId = userId;
                    UpdateUser(null, user);
                }


				// Seeding history here makes the first password count against reuse in later
				// ChangeUserPassword calls. HasEnforcedPolicy is read from the passed object, not
				// from the stored row.
				if (user.HasEnforcedPolicy)
				{
					// add password to hisotry
					var pwdHistoryCount = GetPasswordHistoryCount(userId);
					if (pwdHistoryCount > 0)
					{
						DataProvider.AddUserPasswordToHistory(
							SecurityContext.User.UserId,
							userId,
							pwdHistoryCount,
							pwdHash.PasswordHash,
							pwdHash.Salt
							);
					}
				}

                // The new id and the call's flags are recorded on the top task and persisted
                // through TaskController, so they are stored with the logged task.
                TaskManager.TopTask.ItemId = userId;
                TaskManager.TopTask.UpdateParamValue("SendLetter", sendLetter);
                TaskManager.TopTask.UpdateParamValue("SelfCreatedUser", isSelfCreatedUser);
                TaskManager.TopTask.UpdateParamValue("BaseApproveUrl", baseApproveUrl ?? "");
                TaskController.UpdateTaskWithParams(TaskManager.TopTask);

                return userId;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
		}

        public static void RemoveNeedApprovingForUser(int userId)
        {
            DataProvider.RemoveNeedApprovingForUser(userId);
        }
        /// <summary>
        /// Creates a peer with a generated temporary password, stores a peer invitation and mails
        /// an invite link. The link is baseUrl plus the URL-encoded invite code. Validity is
        /// PeerInviteValidityHours from the policy, 0 when absent. Both dates are truncated to
        /// midnight before saving, so 12 hours granted at 20:00 UTC store the next day's date as
        /// expiry. A non-positive AddUser result is returned unchanged.
        /// </summary>
        public static int AddUserPeer(UserInfo user, bool sendLetter, string password, string baseUrl)
        {
	        try
	        {
		        string thisPassword = GeneratePassword();
		        int userId = AddUser(user, sendLetter, thisPassword, false);
		        if (userId <= 0)
			        return userId;

		        string code = GenerateInviteCode(user.Username, thisPassword);
		        string url = baseUrl + HttpUtility.UrlEncode(code);

		        var settingParts = GetCynedexPolicyParts(userId);
		        int validity = Utils.GetPartsValueSafe<int>(settingParts, OrganizationSettingsIndex.PeerInviteValidityHours, 0);

		        DateTime CreatedCodeDate = DateTime.UtcNow;
		        DateTime ExpiredCodeDate = DateTime.UtcNow.AddHours(validity);

		        AddPeerInvitation(userId, code, CreatedCodeDate.Date, ExpiredCodeDate.Date);
		        SendPeerInvitationLetter(user, userId, thisPassword, url);

		        return userId;
	        }
	        catch (Exception ex)
	        {
		        throw TaskManager.WriteError(ex);
	        }
	        finally
	        {
		        TaskManager.CompleteTask();
	        }
        }

		/// <summary>
		/// An invite code is the encryption of "username&amp;password"; neither part is escaped
		/// before joining.
		/// </summary>
		static string GenerateInviteCode(string username, string password)
		{
			return CryptoUtils.Encrypt(username + "&" + password);
		}

		/// <summary>
		/// Draws 25 characters from a 64-symbol alphabet of letters, digits, '!' and '=', each
		/// index chosen by GetSecureRandomNumber.
		/// </summary>
		public static string GeneratePassword()
		{
			string allowableChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789!=";
			char[] chars = new char[25];

			for (int i = 0; i < 25; i++)
				chars[i] = allowableChars[GetSecureRandomNumber(allowableChars.Length)];

			return new string(chars);
		}

		/// <summary>
		/// Returns a value from 0 to maxValue - 1. Four bytes from a cryptographic generator are
		/// read as an unsigned integer and reduced modulo maxValue. A new generator is created and
		/// disposed on every call.
		/// </summary>
		private static int GetSecureRandomNumber(int maxValue)
		{
			using (var rng = RandomNumberGenerator.Create())
			{
				var bytes = new byte[4];
				rng.GetBytes(bytes);
				return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)maxValue);
			}
		}

        /// <summary>
        /// The temporary-password flag is set before the mail is prepared, so AuthenticateUser
        /// demands a password change even if sending later fails. A null model ends with a warning
        /// and leaves the flag as it was.
        /// </summary>
        private static void SendPeerInvitationLetter(UserInfo user, int userId, string password, string inviteUrl)
        {
            TaskManager.StartTask("USER", "SEND_PEER_INVITATION_LETTER", user.UserName);
            try
            {
                var model = user.GetModel(inviteUrl, password);
                if (model == null)
                {
                    TaskManager.WriteWarning("Account not found");
                    return;
                }
                UpdatePeerPasswordSetting(userId, "true");
                PrepareAndSendPeerInvitationEmail(model, userId);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

		/// <summary>
		/// Appends a VLan element with the id and comment under Params/VLans, starting from the
		/// empty template when nothing is stored, then saves the whole user through UpdateUser.
		/// </summary>
		public static void AddUserVLan(int userId, UserVlan vLan)
		{
			UserInfo user = GetUser(userId);
			if (user == null)
				throw new ApplicationException(string.Format("User with UserID={0} not found", userId));

			XDocument additionalParams = XDocument.Parse(user.AdditionalParams ?? userAdditionalParamsTemplate);
			additionalParams.Root.Element("VLans").Add(
				new XElement("VLan",
					new XAttribute("VLanID", vLan.VLanID),
					new XAttribute("Comment", vLan.Comment)
					));
			user.AdditionalParams = additionalParams.ToString();
			UpdateUser(user);
		}

		/// <summary>
		/// Removes the VLan elements whose VLanID equals vLanId, then saves the user. A missing
		/// VLans node leaves the XML unchanged.
		/// </summary>
		public static void DeleteUserVLan(int userId, UInt16 vLanId)
		{
			UserInfo user = GetUser(userId);
			if (user == null)
				throw new ApplicationException(string.Format("User with UserID={0} not found", userId));

			XDocument additionalParams = XDocument.Parse(user.AdditionalParams ?? userAdditionalParamsTemplate);
			XElement xElement = additionalParams.Root.Element("VLans");
			if (xElement != null)
				foreach (XElement element in xElement.Elements("VLan"))
					if (UInt16.Parse(element.Attribute("VLanID").Value) == vLanId)
						element.Remove();

			user.AdditionalParams = additionalParams.ToString();
			UpdateUser(user);
		}

        /// <summary>
        /// Updates user information
        /// </summary>
        /// <param name="user">User object</param>
        /// <returns>Operation result</returns>
        public static int UpdateUser(UserInfo user)
        {
            // Entry point without a parent task.
            return UpdateUser(null, user);
        }


		/// <summary>
		/// Hands the update to a UserAsyncWorker carrying the caller's id and the parent task id,
		/// and returns 0 without waiting for it.
		/// </summary>
		public static int UpdateUserAsync(string taskId, UserInfo user)
		{
			var worker = new UserAsyncWorker();
			worker.ThreadUserId = SecurityContext.User.UserId;
			worker.TaskId = taskId;
			worker.User = user;
			worker.UpdateUserAsync();
			return 0;
		}

		/// <summary>
        /// Updates user information
        /// </summary>
        /// <param name="taskId">The identifier of upper level task.</param>
        /// <param name="user">User object</param>
        /// <returns>Operation result</returns>
        public static int UpdateUser(string taskId, UserInfo user)
        {
            // A reseller that still owns users cannot be turned into a User, only administrators
            // may grant the Administrator role, and the User role forces e-commerce off. Returns 0
            // on success, and also when the thread is aborted, which is logged as termination by
            // the user.
            try
            {
                TaskManager.StartTask(taskId, "USER", "UPDATE", user.Username, user.UserId);

				// The stored record supplies the old role for comparison. The passed object is
				// what gets saved.
				UserInfo internalUser = GetUser(user.UserId);

				// a reseller that owns users can not be turned into a user
				if (internalUser.RoleId.Equals((int)UserRole.Reseller))
				{
					if (user.RoleId.Equals((int)UserRole.User))
					{
						var users = GetUsers(internalUser.UserId, false);
						if (users.Count > 0)
							return BusinessErrorCodes.ERROR_RESELLER_DELETE_HAS_USERS;
					}
				}

                // check if administrator
                if (!SecurityContext.User.IsInRole("Administrator") && user.Role == UserRole.Administrator)
                    throw new Exception("Only Administrators could could set Role = Administrator for user");

                if (user.Role == UserRole.User)
                    user.EcommerceEnabled = false;

                // Saves with the caller's id as the acting user.
                UpdateUserInternal(SecurityContext.User.UserId, user);

                return 0;
            }
            catch (ThreadAbortException ex)
            {
                TaskManager.WriteError(ex, "The process has been terminated by the user.");
                return 0;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }


		public static int SetUserPeerLocations(UserPeerLocationsInfo info)
		{
			DataProvider.UpdateUserPeerLocations(info);
			return 0;
		}

        /// <summary>
        /// Writes every editable field, then refreshes the e-commerce customer profile and the
        /// registrar shopper info so they follow the new data. ScreenConnectPassword is encrypted
        /// in place, so the passed object then holds the encrypted value, and passing it through
        /// here again would encrypt it a second time.
        /// </summary>
        public static void UpdateUserInternal(int accessUserId, UserInfo user)
        {
            user.ScreenConnectPassword = CryptoUtils.Encrypt(user.ScreenConnectPassword);
            DataProvider.UpdateUser(accessUserId,
                    user.UserId,
                    user.RoleId,
                    user.StatusId,
                    user.SubscriberNumber,
                    user.LoginStatusId,
                    user.IsPeer,
                    user.PeerRoleId,
                    user.Comments,
                    user.FirstName,
                    user.LastName,
                    user.Email,
                    user.SecondaryEmail,
                    user.Address,
                    user.City,
                    user.Country,
                    user.State,
                    user.Zip,
                    user.PrimaryPhone,
                    user.SecondaryPhone,
                    user.Fax,
                    user.HtmlMail,
                    user.CompanyName,
                    user.EcommerceEnabled,
                    user.AdditionalParams,
                    user.TwoFactorProvider,
                    user.ScreenConnectUserName,
                    user.ScreenConnectPassword,
                    user.PhotoFileId,
                    user.ThumbnailFileId,
                    user.OwnerId,
                    user.RequireExternalLogin);

			// Update ecommerce customer profile
			Singleton<EcommerceController>.Inst.UpdateCustomerProfileIfNecessary(user.UserId);

			// update shopper info
			Singleton<DomainRegistrarController>.Inst.UpdateShopperInfoByUserId(user.UserId);
        }

        public static int DeleteUser(int userId, int[] organizationIdsForLeaveO365Users = null, bool deleteSpaceDirectory = true, int[] organizationIdsForRemovePartnerRelationship = null)
        {
            return DeleteUser(null, userId, organizationIdsForLeaveO365Users, deleteSpaceDirectory, organizationIdsForRemovePartnerRelationship);
        }

		/// <summary>
		/// Deletes the specified user.
		/// </summary>
		/// <param name="taskId">The identifier of upper level task.</param>
		/// <param name="userId">The user account id.</param>
		/// <returns>Operation result</returns>
		static int DeleteUser(string taskId, int userId, int[] organizationIdsForLeaveO365Users, bool deleteSpaceDirectory, int[] organizationIdsForRemovePartnerRelationship)
		{
			// Refuses with ERROR_RESELLER_DELETE_HAS_USERS while the account owns any users.
			// Otherwise it starts a UserAsyncWorker under the caller's id and returns 0 at once,
			// so removal finishes after this method returns. A null Office 365 organization list
			// becomes an empty array; the partner-relationship list is passed as given.
			int result = 0;

			// Check that user has no another users
			if (GetUsers(userId, false).Count > 0)
				return BusinessErrorCodes.ERROR_RESELLER_DELETE_HAS_USERS;

			var asyncWorker = new UserAsyncWorker();
			asyncWorker.ThreadUserId = SecurityContext.User.UserId;
			asyncWorker.UserId = userId;
			asyncWorker.TaskId = taskId;
			asyncWorker.OrganizationIdsForLeaveO365Users = organizationIdsForLeaveO365Users ?? new int[] { };
			asyncWorker.OrganizationIdsForRemovePartnerRelationship = organizationIdsForRemovePartnerRelationship;
			asyncWorker.DeleteUserAsync(deleteSpaceDirectory);

			return result;
		}

        /// <summary>
        /// actorId defaults to the caller. Under an enforced policy with a history count above 0, a
        /// password matching a stored history entry returns ERROR_USER_PASSWORD_HISTORY. Otherwise
        /// a fresh salted hash is saved and appended to history. The change notice is mailed only
        /// when sendEmail is true, and a mail failure is only logged.
        /// </summary>
        public static int ChangeUserPassword(int userId, string password, int? actorId = null, bool sendEmail = true)
        {
            UserInfo user = GetUserInternally(userId);

            TaskManager.StartTask("USER", "CHANGE_PASSWORD", user.Username, user.UserId);

            try
			{
				if (actorId == null)
					actorId = SecurityContext.User.UserId;

            	// pwdHistoryCount stays 0 without an enforced policy, which also skips the history
            	// insert after the change.
            	int pwdHistoryCount = 0;
				if (user.HasEnforcedPolicy)
				{
					// check if password was used
					pwdHistoryCount = GetPasswordHistoryCount(userId);
					if (pwdHistoryCount > 0)
					{
						// Each history entry is verified with its own salt, so entries hashed with
						// different salts can all be compared.
						var pwdHistory = DataProvider.GetUserPasswordsHistory(actorId.Value, userId, pwdHistoryCount);
						if (pwdHistory.Any(p => CryptoUtils.VerifyPassword(password, p.Password, p.Salt)))
							return BusinessErrorCodes.ERROR_USER_PASSWORD_HISTORY;
					}
				}

                var pwdHash = CryptoUtils.CreatePasswordHash(password, SystemController.GetPasswordHashLength());

                // The new hash is stored before it joins history, so the check above compares only
                // against earlier passwords.
                DataProvider.ChangeUserPassword(actorId.Value, userId, pwdHash.PasswordHash, pwdHash.Salt);
            
				// add password to history
				if (user.HasEnforcedPolicy && pwdHistoryCount > 0)
				{
					DataProvider.AddUserPasswordToHistory(
						actorId.Value,
						userId,
						pwdHistoryCount,
						pwdHash.PasswordHash,
						pwdHash.Salt
						);
				}

				
				try
				{
                    if (sendEmail)
					    SendPeerPasswordChangedEmail(user);
				}
				catch (Exception ex)
				{
					TaskManager.WriteError(ex, "Can not send notification about password changing");
				}

				return 0;
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Null dates are passed to the data layer as null. actorId defaults to the caller.
		/// </summary>
		public static int ChangeUserCreatedAndChangedDates(int userId, DateTime? createdDate, DateTime? changedDate, int? actorId = null)
		{
			UserInfoInternal user = GetUserInternally(userId);

			TaskManager.StartTask("USER", "CHANGE_CREATED_AND_CHANGED_DATES", user.Username, user.UserId);

			try
			{
				if (actorId == null)
					actorId = SecurityContext.User.UserId;

				DataProvider.ChangeUserCreatedAndChangedDates(actorId.Value, userId, createdDate, changedDate);

				return 0;
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

        /// <summary>
        /// Renames the account in the data layer on behalf of actorId, or the caller when none is
        /// given.
        /// </summary>
        public static int ChangeUserUsername(int userId, string username, int? actorId = null)
        {
            UserInfoInternal user = GetUserInternally(userId);

            TaskManager.StartTask("USER", "CHANGE_USERNAME", user.Username, user.UserId);

            try
            {
                if (actorId == null)
                    actorId = SecurityContext.User.UserId;

                DataProvider.ChangeUserUsername(actorId.Value, userId, username);

                return 0;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Changes the user account status.
        /// </summary>
        /// <param name="userId">The user account id.</param>
        /// <param name="status">New status for the user account.</param>
        /// <returns>Operation result</returns>
        public static int ChangeUserStatus(int userId, UserStatus status)
        {
            // Entry point without a parent task.
            return ChangeUserStatus(null, userId, status);
        }


        /// <summary>
        /// Changes the user account status.
        /// </summary>
        /// <param name="taskId">The identifier of upper level task.</param>
        /// <param name="userId">The user account id.</param>
        /// <param name="status">New status for the user account.</param>
        /// <returns>Operation result</returns>
        public static int ChangeUserStatus(string taskId, int userId, UserStatus status)
        {
            // Applies the status to the user, its peers, every account from the recursive GetUsers
            // and their peers, then gives all their packages the matching package status. On
            // suspension, each virtual machine in the user's own packages is first switched off
            // with all errors ignored, and Microsoft online subscriptions are suspended before the
            // packages change. On activation they are resumed afterwards.
            int result = 0;
            UserInfo user = GetUserInternally(userId);

            TaskManager.StartTask(taskId, "USER", "CHANGE_STATUS", user.Username, user.UserId);

            // The user's own packages are gathered before any change. Child accounts' packages are
            // added as the children are processed below, which is after the virtual-machine
            // shutdown loop has run.
            var packages = new List<PackageInfo>();
            packages.AddRange(PackageController.GetPackages(userId)); //Add the packages belonging to the primary (/Parent) user
            try
            {
                // change account status
                result = ChangeUserStatusInternal(userId, status);
                if (result < 0)
                    return result;

                if (status == UserStatus.Suspended)
                {
                    foreach (var package in packages)
                    {
                        try
                        {
                            var vmPagedList = VirtualizationServerController2016.GetVirtualMachines(package.PackageId, "", "", "");
                            if (vmPagedList.Count > 0)
                            {
                                foreach (var vm in vmPagedList.Items)
                                {
                                    try
                                    {
                                        VirtualizationServerController2016.ForceChangeVirtualMachineStateExternal(vm.ItemID, TalleRex.Providers.Virtualization.VirtualMachineRequestedState.Off);
                                    }
                                    catch
                                    {
                                        //ignored
                                    }
                                }
                            }
                        }
                        catch
                        {
                            //ignored
                        }

                        try
                        {
                            var vmPagedList2016 = VirtualizationServerController2016.GetVirtualMachines(package.PackageId, "", "", "");
                            if (vmPagedList2016.Count > 0)
                            {
                                foreach (var vm in vmPagedList2016.Items)
                                {
                                    try
                                    {
                                        VirtualizationServerController2016.ForceChangeVirtualMachineStateExternal(vm.ItemID, TalleRex.Providers.Virtualization.VirtualMachineRequestedState.Off);
                                    }
                                    catch
                                    {
                                        //ignored
                                    }
                                }
                            }
                        }
                        catch
                        {
                            //ignored
                        }
                    }                    
                }

                // The user's own peers are processed next, then for each child account its peers
                // and then the account itself.
                List<UserInfo> peers = GetUserPeers(userId);
                // process peers
                foreach (UserInfo peer in peers)
                {
                    // change account status
                    result = ChangeUserStatusInternal(peer.UserId, status);
                    if (result < 0)
                        return result;
                }


                // get users
                List<UserInfo> users = GetUsers(userId, true);
                // process child accounts
                foreach (UserInfo childUser in users)
                {
                    // Collecting child packages here lets the package-status and subscription
                    // steps cover the whole tree.
                    packages.AddRange(PackageController.GetPackages(childUser.UserId)); //Add the packages from the Reseller Admin
                    // process peers
                    foreach (UserInfo peer in GetUserPeers(childUser.UserId))
                    {
                        // change account status
                        result = ChangeUserStatusInternal(peer.UserId, status);
                        if (result < 0)
                            return result;
                    }

                    // change account status
                    result = ChangeUserStatusInternal(childUser.UserId, status);
                    if (result < 0)
                        return result;
                }

                // change packages status
                var packageStatus = PackageStatus.Active;
                // Cancelled, Pending and Suspended map to the package states of the same name. Any
                // other status leaves packages Active.
                switch (status)
                {
                    case UserStatus.Active:
                        packageStatus = PackageStatus.Active;
                        break;
                    case UserStatus.Cancelled:
                        packageStatus = PackageStatus.Cancelled;
                        break;
                    case UserStatus.Pending:
                        packageStatus = PackageStatus.Pending;
                        break;
                    case UserStatus.Suspended:
                        packageStatus = PackageStatus.Suspended;
                        break;
                }

                // The partner type is read for the top-level user only, and it decides the
                // subscription step for all gathered packages.
                var azurePolicyParameters = new AzurePolicyParameters(userId);

                // Suspension stops subscriptions before the packages are suspended; activation
                // further down resumes them only after the packages are active again.
                if (status == UserStatus.Suspended)
                {
                    ChangeMosSubscriptionsStatus(status, azurePolicyParameters, packages);
                }

                result = PackageController.ChangePackagesStatus(packages, packageStatus, false);
                if (result < 0)
                    return result;

                if (status == UserStatus.Active)
                {
                    ChangeMosSubscriptionsStatus(status, azurePolicyParameters, packages);
                }

                return 0;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

	    /// <summary>
	    /// Acts only for the Partner cloud solution type. An error whose message says no reseller
	    /// relationship exists is logged and swallowed; any other error propagates and fails the
	    /// status change.
	    /// </summary>
	    private static void ChangeMosSubscriptionsStatus(UserStatus status, AzurePolicyParameters azurePolicyParameters, List<PackageInfo> packages)
	    {
		    try
		    {
			    if (status == UserStatus.Suspended 
			        && azurePolicyParameters.PartnerType == CloudSolutionPartnerType.Partner)
				    MicrosoftOnlineServicesController.SuspendMicrosoftOnlineSubscriptions(packages);

			    if (status == UserStatus.Active 
			        && azurePolicyParameters.PartnerType == CloudSolutionPartnerType.Partner)
				    MicrosoftOnlineServicesController.ResumeMicrosoftOnlineSubscriptions(packages);
		    }
		    catch (Exception e)
		    {
			    if (e.Message.Contains("There exists no reseller relationship between the partner and customer"))
				    TaskManager.WriteError(e);
			    else
				    throw;
		    }
	    }

        /// <summary>
        /// Loads the user under the caller's scope and saves through UpdateUser only when the
        /// status differs, so repeating a status writes nothing. Returns 0 in every case.
        /// </summary>
        private static int ChangeUserStatusInternal(int userId, UserStatus status)
        {
            UserInfo user = GetUser(userId);

            if (user != null && user.Status != status)
            {
                user.Status = status;
                UpdateUser(user);
            }

            return 0;
        }


		/// <summary>
		/// Uses the current caller as security context. GetUserSettingsBehalfOfUser and
		/// GetSettingsFromOtherUser pass the user as its own context instead.
		/// </summary>
		public static UserSettings GetUserSettings(int userId, string settingsName)
		{
			return GetUserSettings(SecurityContext.User.UserId, userId, settingsName);
		}

		public static UserSettings GetUserSettingsBehalfOfUser(int userId, string settingsName)
		{
			return GetUserSettings(userId, userId, settingsName);
		}

		public static UserSettings GetUserSettingsNotInherited(int userId, string settingsName)
		{
			return GetUserSettingsWithoutInheritance(userId, settingsName);
		}

		/// <summary>
		/// GetUserSettings sets UserId to the account whose rows were found, which can differ from
		/// userId when the value is inherited. In that case an empty group for userId is returned,
		/// so only values stored on the user itself count.
		/// </summary>
		internal static UserSettings GetUserSettingsWithoutInheritance(int userId, string settingsName)
		{
			UserSettings settings = GetUserSettings(userId, userId, settingsName);
			if (settings.UserId != userId)
			{
				settings = new UserSettings
				           	{
								UserId = userId,
				           		SettingsName = settingsName
				           	};
			}
			return settings;
		}

		public static UserSettings GetSettingsFromOtherUser(int userId, string settingsName)
		{
			return GetUserSettings(userId, userId, settingsName);
		}


		/// <summary>
		/// Returns a settings group that is never null. UserId is taken from the rows read, or
		/// stays userId when there are none.
		/// </summary>
		public static UserSettings GetUserSettings(int securityContextUserId, int userId, string settingsName)
		{
			var dataReader = DataProvider.GetUserSettings(securityContextUserId, userId, settingsName);
			var settings = new UserSettings();
			settings.UserId = userId;
			settings.SettingsName = settingsName;

			var needUpdate = false;

			while(dataReader.Read())
			{
				settings.UserId = (int) dataReader["UserID"];

				var value = (string) dataReader["PropertyValue"];
				var name = (string) dataReader["PropertyName"];

				// Names marked as encrypted are decrypted. A marked value that decrypts to nothing
				// is kept as read, and the whole group is then saved again through
				// UpdateUserSettings, which stores it encrypted.
				if (settings.IsEncrypted(name))
				{
					//decrypt
					var decrypted = CryptoUtils.Decrypt(value);
                    if(!String.IsNullOrEmpty(decrypted))
					    value = decrypted;

					if (string.IsNullOrEmpty(decrypted) && !string.IsNullOrEmpty(value))
					{
						needUpdate = true;
					}
				}
				settings[name] = value;
			}

			// The reader is closed before the possible rewrite below, which makes its own data
			// calls.
			dataReader.Close();

			//do not run long operation in this method
			if (needUpdate)
			{
				UpdateUserSettings(settings);
			}

			return settings;
		}

		/// <summary>
		/// Updates user settings
		/// </summary>
		/// <param name="settings">User settings</param>
		/// <returns>Operation result</returns>
		public static int UpdateUserSettings(UserSettings settings)
		{
			// Serialises the pairs as properties/property elements with name and value attributes,
			// encrypting marked names, and stores them for settings.UserId with the caller as
			// actor. Returns 0, or for EXCHANGE_POLICY the id of a one-time schedule task that
			// syncs the mailbox password policy; a negative id is only logged. Saving
			// EcommercePolicy also makes EcommerceController refresh its tasks.
			UserInfo user = GetUserInternally(settings.UserId);
		    int taskId = 0;

            TaskManager.StartTask("USER", "UPDATE_SETTINGS", user.Username, user.UserId);
			try
			{
				XmlDocument doc = new XmlDocument();
				XmlElement nodeProperties = doc.CreateElement("properties");

                // A group without pairs stores an empty properties element.
                if(settings.SettingsArray != null)
				foreach (string[] pair in settings.SettingsArray)
				{
					XmlElement nodeProperty = doc.CreateElement("property");
					var name = pair[0];
					var value = pair[1];
					nodeProperty.SetAttribute("name", name);
					nodeProperty.SetAttribute("value", settings.IsEncrypted(name) ? CryptoUtils.Encrypt(value) : value);
					nodeProperties.AppendChild(nodeProperty);
				}

				// The schedule task gets ITEM_ID -1, plus the notification days and maximum age
				// parsed from this group's MAILBOX_PASSWORD_POLICY value. It is created before the
				// settings themselves are stored.
				if (settings.SettingsName == UserSettings.EXCHANGE_POLICY)
				{
					var organizationPasswordSettings = OrganizationPasswordSettingsHelper.ParseFromString(
						settings[UserSettings.MAILBOX_PASSWORD_POLICY]);
					int scheduleId = 1;
					string taskName = "SCHEDULE_TASK_MOS_O365_PASSWORD_POLICY_SYNC";
					string taskDescription = "Mos O365 password policy sync";
					ScheduleTaskParameterInfo[] taskParameters =
						{
							new ScheduleTaskParameterInfo()
							{
								DataType = ScheduleTaskParameterType.Integer,
								ParameterId = "ITEM_ID",
								ParameterValue = "-1"
							},
							new ScheduleTaskParameterInfo()
							{
								DataType = ScheduleTaskParameterType.Integer,
								ParameterId = "NOTIFICATION_DAYS",
								ParameterValue = organizationPasswordSettings.NotificationDays.ToString()
							},
							new ScheduleTaskParameterInfo()
							{
								DataType = ScheduleTaskParameterType.Integer,
								ParameterId = "VALIDITY_PERIOD",
								ParameterValue = organizationPasswordSettings.MaxPasswordAge.ToString()
							}
						};

					taskId = SchedulerTaskHelper.CreateOneTimeTask(scheduleId, taskName, taskDescription, taskParameters);

					if (taskId < 0)
					{
						TaskManager.WriteError(string.Format("Error code: {0}", taskId));
					}
				}

				if (settings.SettingsName == UserSettings.EcommercePolicy)
				{
					Singleton<EcommerceController>.Inst.UpdateTasks();
				}

				var xml = nodeProperties.OuterXml;
				DataProvider.UpdateUserSettings(SecurityContext.User.UserId, settings.UserId, settings.SettingsName, xml);

				return taskId;
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}



		public static List<PeerRole> GetPeerRoles(int userId)
		{
			DataSet ds = DataProvider.GetPeerRoles(userId);
			var list = new List<PeerRole>();
			ObjectUtils.FillCollectionFromDataSet(list, ds);
			return list;
		}

		public static List<PeerRoleModule> GetPeerRoleModules(int peerRoleId)
		{
			DataSet ds = DataProvider.GetPeerRoleModules(peerRoleId);
			var list = new List<PeerRoleModule>();
			ObjectUtils.FillCollectionFromDataSet(list, ds);
			return list;
		}

		public static PeerRole GetPeerRole(int id)
		{
			IDataReader reader = DataProvider.GetPeerRole(id);
			return ObjectUtils.FillObjectFromDataReader<PeerRole>(reader);
		}

		/// <summary>
		/// A peer is counted under its owner's account, any other caller under its own.
		/// </summary>
		public static int GetPeerRoleUsers(int id)
		{
			var callerId = SecurityContext.User.IsPeer ? SecurityContext.User.OwnerId : SecurityContext.User.UserId;
			return DataProvider.GetPeerRoleUsers(callerId, id);
		}

		/// <summary>
		/// Only administrators pass, and a peer holding a role id above 0 is refused even then. The
		/// data call returns -1 for a duplicate name, -2 for denied access, or otherwise the new
		/// role id.
		/// </summary>
		public static int AddPeerRole(PeerRole peerRole)
		{
			var result = SecurityContext.CheckAccount(DemandAccount.IsAdmin);
			if (result < 0)
				return result;

			//check for peer rights
			if (SecurityContext.User.IsPeer && (SecurityContext.User.PeerRoleId > 0)) 
			{
				TaskManager.WriteWarning("Peer do not have access to add peer roles");
				return BusinessErrorCodes.ERROR_NO_ACCESS_RIGHTS;
			}

			TaskManager.StartTask("USER", "ADD_PEERROLE", peerRole.Name);

			LogExtension.WriteObject(peerRole);
			try
			{
				int roleId = DataProvider.AddPeerRole(SecurityContext.User.UserId, peerRole.OwnerUserId, peerRole.Name);

				if (roleId == -1)
				{
					TaskManager.WriteWarning("Peer Role with such name already exists");
					return BusinessErrorCodes.ERROR_PEER_ROLENAME_EXISTS;
				}

				if (roleId == -2)
				{
					TaskManager.WriteWarning("You do not have access to adding peer roles");
					return BusinessErrorCodes.ERROR_NO_ACCESS_RIGHTS;
				}

				return roleId;
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Same administrator and peer-role gate as AddPeerRole. The caller's id is passed both as
		/// actor and as owner.
		/// </summary>
		public static int UpdatePeerRole(PeerRole peerRole)
		{
			var result = SecurityContext.CheckAccount(DemandAccount.IsAdmin);
			if (result < 0)
				return result;

			//check for peer rights
			if (SecurityContext.User.IsPeer && (SecurityContext.User.PeerRoleId > 0))
			{
				TaskManager.WriteWarning("Peer do not have access to update peer roles");
				return BusinessErrorCodes.ERROR_NO_ACCESS_RIGHTS;
			}

			TaskManager.StartTask("USER", "UPDATE_PEERROLE", peerRole.Name);
			
			LogExtension.WriteObject(peerRole);
			try
			{
				DataProvider.UpdatePeerRole(SecurityContext.User.UserId, SecurityContext.User.UserId, peerRole.Id, peerRole.Name, peerRole.Inheritable);

				return 0;
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// The role is loaded first so its name can be logged; a missing role throws.
		/// </summary>
		public static int DeletePeerRole(int id)
		{
			var result = SecurityContext.CheckAccount(DemandAccount.IsAdmin);
			if (result < 0)
				return result;

			//check for peer rights
			if (SecurityContext.User.IsPeer && (SecurityContext.User.PeerRoleId > 0)) 
			{
				TaskManager.WriteWarning("Peer do not have access to delete peer roles");
				return BusinessErrorCodes.ERROR_NO_ACCESS_RIGHTS;
			}

			TaskManager.StartTask("USER", "DELETE_PEERROLE");
			
			try
			{
				var c = GetPeerRole(id);
				if (c == null)
					throw new Exception("Peer Role could not be found");

				LogExtension.WriteObject(c);
				LogExtension.SetItemName(c.Name);

				DataProvider.DeletePeerRole(SecurityContext.User.UserId, SecurityContext.User.UserId, c.Id);

				return 0;
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Adds one page and control access entry to an existing role after the same gate; a
		/// missing role throws.
		/// </summary>
		public static int AddPeerRoleModule(PeerRoleModule peerRoleModule)
		{
			var result = SecurityContext.CheckAccount(DemandAccount.IsAdmin);
			if (result < 0)
				return result;

			//check for peer rights
			if (SecurityContext.User.IsPeer && (SecurityContext.User.PeerRoleId > 0))
			{
				TaskManager.WriteWarning("Peer do not have access to add peer roles");
				return BusinessErrorCodes.ERROR_NO_ACCESS_RIGHTS;
			}

			TaskManager.StartTask("USER", "ADD_PEERROLEMODULE", peerRoleModule.PageControlName);
			
			LogExtension.WriteObject(peerRoleModule);
			try
			{
				PeerRole c = GetPeerRole(peerRoleModule.PeerRoleId);
				if (c == null)
					throw new Exception("Peer Role could not be found");

				DataProvider.AddPeerRoleModule(SecurityContext.User.UserId, SecurityContext.User.UserId, c.Id, peerRoleModule.Page, peerRoleModule.Control, peerRoleModule.AccessType);

				return 0;
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Removes all module entries of the role after the same gate and existence check.
		/// </summary>
		public static int ClearPeerRoleModules(int peerRoleId)
		{
			var result = SecurityContext.CheckAccount(DemandAccount.IsAdmin);
			if (result < 0)
				return result;

			//check for peer rights
			if (SecurityContext.User.IsPeer && (SecurityContext.User.PeerRoleId > 0)) 
			{
				TaskManager.WriteWarning("Peer do not have access to delete peer roles");
				return BusinessErrorCodes.ERROR_NO_ACCESS_RIGHTS;
			}

			TaskManager.StartTask("USER", "CLEAR_PEERROLEMODULES");

			try
			{
				PeerRole c = GetPeerRole(peerRoleId);
				if (c == null)
					throw new Exception("Peer Role could not be found");

				LogExtension.WriteObject(c);
				LogExtension.SetItemName(c.Name);

				DataProvider.ClearPeerRoleModules(SecurityContext.User.UserId, SecurityContext.User.UserId, peerRoleId);

				return 0;
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Returns -1, meaning full access, for non-peers and for peers with role -1. Otherwise it
		/// returns the data layer's access value for the page and control, with null names sent as
		/// empty strings.
		/// </summary>
		public static int GetPeerRoleAccess(string page, string control)
		{
			// -1 means full access
			if (!SecurityContext.User.IsPeer || SecurityContext.User.PeerRoleId == -1)
				return -1;

			if (page == null) page = "";	
			if (control == null) control = "";	

			return DataProvider.GetPeerRoleAccess(SecurityContext.User.PeerRoleId, page, control);
		}

		/// <summary>
		/// Lists the recovery channels with masked targets. Returns null for an unknown user, and
		/// an empty list when neither a usable e-mail nor a phone exists.
		/// </summary>
		public static List<UserRestoreType> GetRestoreTypes(string username, string ip)
		{
			TaskManager.StartTask("USER", "GET_RESTORE_TYPES", username);
			TaskManager.WriteParameter("IP", ip);

			try
			{
				// check if user exists
				UserInfoInternal user = GetUserInternally(username);
				if (user == null)
				{
					TaskManager.WriteWarning("Account not found");
					return null;
				}

                // The e-mail is masked only when it contains '@'. Example: a local part of five
                // characters becomes its first character, four asterisks and its last character,
                // followed by the unchanged domain.
                string strEmailAddress = string.Empty;
			    if (user.Email != null && user.Email.Contains("@"))
			    {
			        strEmailAddress = user.Email.Substring(0, 1);
			        int email_index = user.Email.IndexOf('@');
			        for (int i = 0; i < email_index - 1; i++)
			        {
			            strEmailAddress = strEmailAddress + "*";
			        }
			        strEmailAddress = strEmailAddress + user.Email.Substring(email_index - 1);
			    }

                // The phone mask keeps the last two characters, so a nine-character number becomes
                // seven asterisks and its final two. A number of two characters or fewer is shown
                // whole. A null phone gives an empty string, which drops the phone option.
                string strPhone = string.Empty;
			    int phone_length = 2; // количетсво чисел, которые не нужно скрывать
			    if (user.SecondaryPhone != null)
			    {
                    for (int i = 0; i < user.SecondaryPhone.Length - phone_length; i++)
                    {
                        strPhone = strPhone + "*";
                    }
                } 
                
			    if (user.SecondaryPhone == null || phone_length >= user.SecondaryPhone.Length)
			    {
			        strPhone = strPhone + user.SecondaryPhone;
			    }
			    else
			    {
			        strPhone = strPhone + user.SecondaryPhone.Substring(user.SecondaryPhone.Length - phone_length);
			    }

			    var emails = new List<UserRestoreType>();
			    if (!string.IsNullOrEmpty(strEmailAddress)) 
                    emails.Add(new UserRestoreType { Type = UserRestoreTypes.Email, Address = strEmailAddress });
                if (!string.IsNullOrEmpty(strPhone))
                    emails.Add(new UserRestoreType { Type = UserRestoreTypes.Phone, Address = strPhone });
                if(!emails.Any()) TaskManager.WriteWarning("User do not have email or phone to restore pass.");
				return emails;
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

        /// <summary>
        /// Generates a one-time code, stores it encrypted on the user, and sends it by e-mail or
        /// SMS using the PasswordReminderLetter template. An unknown user returns 0 like a success,
        /// before anything is stored.
        /// </summary>
        public static int SendPasswordReminder(string username, string ip, UserRestoreTypes type)
        {
            TaskManager.StartTask("USER", "SEND_REMINDER", username);
            TaskManager.WriteParameter("IP", ip);

            try
            {
	            var user = GetUserByUsername(username, ip);
	            // A peer whose invitation has expired is stopped before any code is generated or
	            // stored.
	            if (user != null && user.IsPeer && PeerInvitationIsExpired(user.UserId))
	            {
		            TaskManager.WriteWarning("Your invitation code expired. Please contact with Administrator.");
		            return BusinessErrorCodes.WARN_PEER_INVITATION_IS_EXPIRED;
	            }

	            // 100000 plus a value from 0 to 899998 gives codes from 100000 to 999998, always
	            // six digits.
	            var code = 100000 + GetSecureRandomNumber(899999);

                var model = PasswordReminderLetterExtension.GetModel(username, code);

                // check if user exists
                if (model == null)
                {
                    TaskManager.WriteWarning("Account not found");
                    return 0;
                }

                MailTemplateItem template = GetMailTemplate(model.User.UserId, "PasswordReminderLetter");

                // The code is stored before delivery, so it is valid even if sending then fails.
                // CheckUserRestoreCode compares against this stored value.
                DataProvider.SetUserOneTimePassword(model.User.UserId, CryptoUtils.Encrypt(code.ToString()));

                var templateHashtable = model.GetTemplateHashtable();

                if (type == UserRestoreTypes.Email)
                {
					string from = template.From;
					var cc = template.CC;
					string subject = template.Subject;
                    var isHtmlMail = model.User.HtmlMail;
					string body = isHtmlMail ? template.HtmlBody : template.TextBody;
					MailPriority priority = template.Priority;

					// An empty body for the chosen format returns ERROR_EMPTY_SETTINGS, and the
					// code stored above stays in place.
					if (String.IsNullOrEmpty(body))
					{
						return BusinessErrorCodes.ERROR_EMPTY_SETTINGS;
					}

                    subject = PackageController.EvaluateTemplate(subject, templateHashtable);
					body = PackageController.EvaluateTemplate(body, templateHashtable);

                    MailHelper.SendMessage(from, model.User.Email, cc, subject, body, GetUserGlobalMailCSSSettings(model.User.UserId), priority, isHtmlMail);
				}
                else if (type == UserRestoreTypes.Phone)
                {
                    // The SMS path uses the template's SmsBody and the same Twilio status handling
                    // as the two-factor SMS.
                    string phoneTo = model.User.SecondaryPhone;
                    if (String.IsNullOrEmpty(phoneTo))
                    {
                        throw new Exception("Mobile phone is empty");
                    }

	                string body = template.SmsBody;
	                body = PackageController.EvaluateTemplate(body, templateHashtable);

                    TaskManager.Write("SmsTo : " + phoneTo);

                    var smsMessage = OrganizationController.SendSms(phoneTo, body, model.User.Country);
					if (smsMessage.Status == MessageResource.StatusEnum.Failed || smsMessage.Status == MessageResource.StatusEnum.Undelivered)
					{
						if (!String.IsNullOrEmpty(smsMessage.ErrorMessage))
						{
							throw new Exception(smsMessage.ErrorMessage);
						}
						throw new Exception("Unknown exception from Twilio.Rest.Api.V2010.Account.MessageResource.Create." +
											$" Status - {smsMessage.Status}." +
											$" ErrorCode - {smsMessage.ErrorCode}.");
					}
                    TaskManager.Write($"Twilio status : {smsMessage.Status}");
                    TaskManager.Write("Twilio sid : " + smsMessage.Sid);
                }
                else
                {
                    // Any other restore type throws, and the catch logs and rethrows it.
                    throw new Exception("Invalid UserRestoreTypes " + type);
                }
            }
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}

            return 0;
        }

        /// <summary>
        /// Returns 0 when the code matches and has not expired, otherwise the negative code from
        /// CheckUserRestoreCode. Every call goes through the shared two-second delay there.
        /// </summary>
        public static int VerifyRestoreCode(string username, string code, string ip)
        {
            TaskManager.StartTask("USER", "VERIFY_RESTORE_CODE", username);
            TaskManager.WriteParameter("IP", ip);

            try
            {
                // check if user exists
                UserInfoInternal user = GetUserInternally(username);

                int result = CheckUserRestoreCode(code, user);
                if (result < 0)
                {
                    TaskManager.WriteWarning($"Verification code is incorrect or expired. Error code: {result}");
                    return result;
                }

                return result;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Once the code checks out, the password is changed with actor id 1, and the history rules
        /// and change notice of ChangeUserPassword still apply.
        /// </summary>
        public static int RestorePasswordChange(string username, string code, string newPassword, string ip)
        {
            TaskManager.StartTask("USER", "RestorePasswordChange", username);
            TaskManager.WriteParameter("IP", ip);

            try
            {
                // check if user exists
                UserInfoInternal user = GetUserInternally(username);

                int result = CheckUserRestoreCode(code, user);
                if (result < 0)
                {
                    TaskManager.WriteWarning($"Verification code is incorrect or expired. Error code: {result}");
                    return result;
                }

                return ChangeUserPassword(user.UserId, newPassword, 1);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Completes a peer invitation. An expired one is rejected; otherwise the password is
        /// changed with actor 1, the temporary-password flag is cleared and the invitation is
        /// deleted, so AuthenticateUser stops demanding a change. A failed change returns its code
        /// and leaves the flag and invitation in place.
        /// </summary>
        public static int ChangePeerPassword(string username, string newPassword, string ip)
        {
            TaskManager.StartTask("USER", "CHANGE_PEER_PASSWORD", username);
            TaskManager.WriteParameter("IP", ip);

            try
            {
                UserInfoInternal user = GetUserInternally(username);

                if (user.IsPeer && PeerInvitationIsExpired(user.UserId))
                {
                    TaskManager.WriteWarning("Your invitation code expired. Please contact with Administrator.");
                    return BusinessErrorCodes.WARN_PEER_INVITATION_IS_EXPIRED;
                }

				int result = ChangeUserPassword(user.UserId, newPassword, 1);
                if (result < 0)
                {
                    TaskManager.WriteWarning($"Changing peer password finished with error. Error code: {result}");
                    return result;
                }

                UpdatePeerPasswordSetting(user.UserId, null);
	            DeletePeerInvitation(user.UserId);
				return 0;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Invited-user counterpart of ChangePeerPassword. The lambda reports through the captured
        /// result variable. Success clears USER_INVITATION_SENT and removes the user's
        /// UserInvitations rows.
        /// </summary>
        public static int ChangeUserPassword(string username, string newPassword, string ip)
        {
            var result = 0;
            TaskManager.RunActionInsideTask("USER", "CHANGE_USER_PASSWORD", () =>
            {
                TaskManager.WriteParameter("IP", ip);
                UserInfo user = GetUserInternally(username);

                if (UserInvitationIsExpired(user.UserId))
                {
                    TaskManager.WriteWarning("Your invitation code expired. Please contact with Administrator.");
                    result = BusinessErrorCodes.WARN_USER_INVITATION_IS_EXPIRED;
                    return;
                }

                var changePasswordResult = ChangeUserPassword(user.UserId, newPassword, 1);
                if (changePasswordResult < 0)
                {
                    TaskManager.WriteWarning($"Changing peer password finished with error. Error code: {changePasswordResult}");
                    result = changePasswordResult;
                    return;
                }

                UpdateUserInvitedSetting(user.UserId, null);
                DeleteUserInvitation(user.UserId);
                return;
            });
            return result;
        }


        /// <summary>
        /// Used after a peer reset. It changes the password and clears the temporary-password flag,
        /// with no expiry check and no invitation removal.
        /// </summary>
        public static int ChangePeerPasswordAfterReset(string username, string newPassword, string ip)
        {
            TaskManager.StartTask("USER", "CHANGE_PEER_PASSWORD_AFTER_RESET", username);
            TaskManager.WriteParameter("IP", ip);

            try
            {
                UserInfoInternal user = GetUserInternally(username);
                int result = ChangeUserPassword(user.UserId, newPassword, 1);
                if (result < 0)
                {
                    TaskManager.WriteWarning($"Changing peer password finished with error. Error code: {result}");
                    return result;
                }
                UpdatePeerPasswordSetting(user.UserId, null);
	            return 0;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

		/// <summary>
		/// Returns the raw PasswordPolicy string only after the restore code checks out, or an
		/// empty string otherwise. secure is false here, so this check skips the delay.
		/// </summary>
		public static string GetPasswordPolicy(string username, string code, string ip)
		{
			TaskManager.StartTask("USER", "GET_PASSWORD_POLICY", username);
			TaskManager.WriteParameter("IP", ip);
			
			try
			{
				var user = GetUserInternally(username);

				int result = CheckUserRestoreCode(code, user, false);
                if (result < 0)
				{
					TaskManager.WriteWarning($"Verification code is incorrect or expired. Error code: {result}");
					return "";
				}
				
				var xml = GetUserSettings(user.UserId, UserSettings.TALLEREX_POLICY);
				return xml?["PasswordPolicy"];
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

	    /// <summary>
	    /// Returns the raw policy string without any code check, read under the caller's context.
	    /// GetPasswordPolicyForUser does the same.
	    /// </summary>
	    public static string GetPasswordPolicyForPeer(string username, string ip)
		{
			TaskManager.StartTask("USER", "GET_PASSWORD_POLICY_FOR_PEER", username);
			TaskManager.WriteParameter("IP", ip);
			
			try
			{
				var user = GetUserInternally(username);
				var xml = GetUserSettings(user.UserId, UserSettings.TALLEREX_POLICY);
				return xml?["PasswordPolicy"];
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

	    public static string GetPasswordPolicyForUser(string username, string ip)
		{
			TaskManager.StartTask("USER", "GET_PASSWORD_POLICY_FOR_USER", username);
			TaskManager.WriteParameter("IP", ip);
			
			try
			{
				var user = GetUserInternally(username);
				var xml = GetUserSettings(user.UserId, UserSettings.TALLEREX_POLICY);
				return xml?["PasswordPolicy"];
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// A null user, or a code different from the decrypted OneTimePasswordState, gives
		/// ERROR_USER_INCORRECT_RESET_CODE. A code older than the policy's life span in minutes,
		/// counted from the user's Changed time against local time, gives
		/// ERROR_USER_EXPIRED_RESET_CODE. Example: a life span of 15 with Changed at 10:00 fails
		/// from 10:15 on.
		/// </summary>
		static int CheckUserRestoreCode(string code, UserInfoInternal user, bool secure = true)
		{
			if (secure)
			{
				// With secure set, each call holds the shared lock for two seconds before
				// checking, so concurrent checks are served one at a time. The delay applies to
				// unknown users as well.
				lock(lockObj)
				{
					Thread.Sleep(2000);
				}
			}

			if (user == null)
				return BusinessErrorCodes.ERROR_USER_INCORRECT_RESET_CODE;

			if (code != CryptoUtils.Decrypt(user.OneTimePasswordState))
				return BusinessErrorCodes.ERROR_USER_INCORRECT_RESET_CODE;

			int resetCodeLifeSpan = GetResetCodeLifeSpan(user.UserId);

			if (user.Changed.AddMinutes(resetCodeLifeSpan) < DateTime.Now)
				return BusinessErrorCodes.ERROR_USER_EXPIRED_RESET_CODE;

			return 0;
		}

	    /// <summary>
	    /// Writes PEER_SET_TEMP_PASSWORD: "true" marks a temporary password and null clears it. A
	    /// new group is built when none was loaded; otherwise the loaded group is changed and
	    /// saved.
	    /// </summary>
	    private static void UpdatePeerPasswordSetting(int userId, string value)
        {
            var setting = GetUserSettings(userId, UserSettings.PEER_SET_TEMP_PASSWORD);
            if (setting?.SettingsArray == null || setting == null)
            {
                setting = new UserSettings
                {
                    UserId = userId,
                    SettingsName = UserSettings.PEER_SET_TEMP_PASSWORD,
                    [UserSettings.PEER_SET_TEMP_PASSWORD] = value
                };
            }
            else
            {
                setting[UserSettings.PEER_SET_TEMP_PASSWORD] = value;
            }
            UpdateUserSettings(setting);
        }

        /// <summary>
        /// Same pattern for USER_INVITATION_SENT, which AuthenticateUser, IsUserInvited and
        /// UserInvitationIsExpired read.
        /// </summary>
        private static void UpdateUserInvitedSetting(int userId, string value)
        {
            var setting = GetUserSettings(userId, UserSettings.USER_INVITATION_SENT);
            if (setting?.SettingsArray == null || setting == null)
            {
                setting = new UserSettings
                {
                    UserId = userId,
                    SettingsName = UserSettings.USER_INVITATION_SENT,
                    [UserSettings.USER_INVITATION_SENT] = value
                };
            }
            else
            {
                setting[UserSettings.USER_INVITATION_SENT] = value;
            }
            UpdateUserSettings(setting);
        }

        /// <summary>
        /// Sends PEER_INVITATION_LETTER with subject and body evaluated against the invitation
        /// model. An empty body for the chosen format ends with a warning and no mail.
        /// </summary>
        private static void PrepareAndSendPeerInvitationEmail(TalleRex.EnterpriseServer.Code.MailTemplate.Models.PeerInvitationLetter model, int userId)
        {
	        TaskManager.StartTask("USER", "PREPARE_AND_SEND_PEER_INVITATION_EMAIL", model.User.Username);
	        try
	        {
		        MailTemplateItem template = GetMailTemplate(model.User.UserId, MailTemplate.MailTemplateType.PEER_INVITATION_LETTER);

		        var templateHashtable = model.GetTemplateHashtable();

		        string from = template.From;
				string cc = template.CC;
		        string subject = template.Subject;
		        var isHtmlMail = model.User.HtmlMail;
		        string body = isHtmlMail ? template.HtmlBody : template.TextBody;
		        MailPriority priority = template.Priority;

		        if (String.IsNullOrEmpty(body))
		        {
                    TaskManager.WriteWarning("The letter body is empty.");
			        return;
		        }
		        subject = PackageController.EvaluateTemplate(subject, templateHashtable);
		        body = PackageController.EvaluateTemplate(body, templateHashtable);

				
		        MailHelper.SendMessage(from, model.User.Email, cc, subject, body, GetUserGlobalMailCSSSettings(userId), priority, isHtmlMail);
	        }
	        catch (Exception ex)
	        {
		        throw TaskManager.WriteError(ex);
	        }
	        finally
	        {
		        TaskManager.CompleteTask();
	        }
        }

	    public static int AddPeerInvitation(int userId, string inviteCode, DateTime createdCode, DateTime expiredCode)
	    {
			TaskManager.StartTask("USER", "ADD_PEER_INVITATION");
		    TaskManager.WriteParameter("PEER_ID", userId);
			try
			{
				return DataProvider.AddPeerInvitation(userId, inviteCode, createdCode, expiredCode);
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
	    }

	    public static int UpdatePeerInvitation(TalleRex.EnterpriseServer.Base.Users.PeerInvitation updatedPeerInvitation)
	    {
		    TaskManager.StartTask("USER", "UPDATE_PEER_INVITATION");
		    TaskManager.WriteParameter("PEER_ID", updatedPeerInvitation.UserId);
		    try
		    {
			    return DataProvider.UpdatePeerInvitation(updatedPeerInvitation);
		    }
		    catch (Exception ex)
		    {
			    throw TaskManager.WriteError(ex);
		    }
		    finally
		    {
			    TaskManager.CompleteTask();
		    }
	    }

	    public static int DeletePeerInvitation(int userId)
	    {
		    TaskManager.StartTask("USER", "DELETE_PEER_INVITATION");
		    TaskManager.WriteParameter("PEER_ID", userId);
		    try
		    {
			    return DataProvider.DeletePeerInvitation(userId);
		    }
		    catch (Exception ex)
		    {
			    throw TaskManager.WriteError(ex);
		    }
		    finally
		    {
			    TaskManager.CompleteTask();
		    }
	    }

        /// <summary>
        /// Removes every UserInvitations row for the user in one SaveChanges. Returns 0 whether or
        /// not any rows existed.
        /// </summary>
        public static int DeleteUserInvitation(int userId)
        {
            TaskManager.RunActionInsideTask("USER", "DELETE_USER_INVITATION", () =>
            {
                TaskManager.WriteParameter("PEER_ID", userId);
                using (var db = new EnterpriseServerContext())
                {
                    foreach (TalleRex.EnterpriseServer.Base.Users.UserInvitation invitation in
                        db.UserInvitations.Where(invitation => invitation.UserId == userId))
                    {
                        db.UserInvitations.Remove(invitation);
                    }
                    db.SaveChanges();
                }
                return;
            });
            return 0;
        }

	    public static TalleRex.EnterpriseServer.Base.Users.PeerInvitationsPaged GetPeersInvitationsPaged(int userId, string filterColumn, string filterValue,
			string sortColumn, int startRow, int maximumRows)
	    {
			TaskManager.StartTask("USER", "GET_PEERS_INVITATIONS_PAGED");
		    TaskManager.WriteParameter("PEER_ID", userId);
			try
			{
				var pagedList = new TalleRex.EnterpriseServer.Base.Users.PeerInvitationsPaged();
				using (var reader = DataProvider.GetPeersInvitationsPaged(userId, filterColumn, filterValue, sortColumn, startRow, maximumRows))
				{
					// The reader holds two result sets: first a single count row, then the page of
					// invitations.
					reader.Read();
					pagedList.Count = (int)reader[0];
					reader.NextResult();
					pagedList.Items = ObjectUtils.CreateListFromDataReader<TalleRex.EnterpriseServer.Base.Users.PeerInvitation>(reader).ToArray();
					return pagedList;
				}
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
	    }

        /// <summary>
        /// Builds the approval list in memory. It takes all users returned recursively under user 1
        /// that need approving, pairs each with its UserInvitation row through a separate query,
        /// then filters, counts, sorts and pages the result.
        /// </summary>
        public static TalleRex.EnterpriseServer.Base.Users.UserForApprovingPaged GetUsersForApprovingPaged(int userId, string filterColumn, string filterValue,
			string sortColumn, int startRow, int maximumRows)
        {
	        TalleRex.EnterpriseServer.Base.Users.UserForApprovingPaged result = new TalleRex.EnterpriseServer.Base.Users.UserForApprovingPaged();
            TaskManager.RunActionInsideTask("USER", "GET_USERS_INVITATIONS_PAGED", () =>
            {
                TaskManager.WriteParameter("USER_ID", userId);
                using (var db = new EnterpriseServerContext())
                {
                    var filtered = FilterUserInvitations(
                                GetUsers(1, true).
                                                   Where(info => info.NeedApproving).
                                                   Select(info => new TalleRex.EnterpriseServer.Base.Users.UserInfoForApproving(info)
                                                   {
                                                       UserInvitation = db.UserInvitations.FirstOrDefault(i => i.UserId == info.UserId)
                                                   }).AsQueryable(), filterColumn, filterValue);

                    // Count is taken over the filtered set before Skip and Take, so it covers all
                    // matches, not just the page.
                    result.Count = filtered.Count();
                    result.Items = SortUserInvitations(filtered, sortColumn)
                        .Skip(startRow)
                        .Take(maximumRows)
                        .ToArray();
                }
                return;
            });
            return result;
        }

        /// <summary>
        /// Accepts a column name, optionally followed by " DESC"; for example "ExpiredCode DESC"
        /// sorts by invitation expiry, latest first. Names compare case-insensitively, and an empty
        /// or unknown column sorts by user name ascending.
        /// </summary>
        private static IQueryable<TalleRex.EnterpriseServer.Base.Users.UserInfoForApproving> SortUserInvitations(IQueryable<TalleRex.EnterpriseServer.Base.Users.UserInfoForApproving> invitations, string sortColumnWithWay)
	    {
		    if (string.IsNullOrEmpty(sortColumnWithWay))
			    return invitations.OrderBy(t => t.UserName);

		    var sortColumn = sortColumnWithWay;
		    var needReverseSort = sortColumn.EndsWith("DESC");
		    if (needReverseSort)
		    {
			    // getting rid of " DESC" ending manually
			    sortColumn = Regex.Replace(sortColumn, @" DESC$", "");
		    }

		    switch (sortColumn.ToLower())
		    {
			    case "username":
				    return needReverseSort ? invitations.OrderByDescending(t => t.UserName) : invitations.OrderBy(t => t.UserName);
			    case "createdcode":
				    return needReverseSort ? invitations.OrderByDescending(t => t.UserInvitation.CreatedCode) : invitations.OrderBy(t => t.UserInvitation.CreatedCode);
			    case "expiredcode":
				    return needReverseSort ? invitations.OrderByDescending(t => t.UserInvitation.ExpiredCode) : invitations.OrderBy(t => t.UserInvitation.ExpiredCode);
			    default:
				    return invitations.OrderBy(t => t.UserName);
		    }
	    }

	    /// <summary>
	    /// Only "username" is a supported filter column. The match is a substring test on in-memory
	    /// strings, so it is case-sensitive.
	    /// </summary>
	    private static IQueryable<TalleRex.EnterpriseServer.Base.Users.UserInfoForApproving> FilterUserInvitations(IQueryable<TalleRex.EnterpriseServer.Base.Users.UserInfoForApproving> invitations, string filterColumn,
			string filterValue)
	    {
			if (string.IsNullOrEmpty(filterColumn) || string.IsNullOrEmpty(filterValue))
				return invitations;

			switch (filterColumn.ToLower())
			{
				case "username":
					return invitations.Where(t => t.Username.Contains(filterValue));
			}

			return invitations;
	    }

	    /// <summary>
	    /// Issues a fresh invite for an existing peer: a new random password and code replace the
	    /// old ones, the letter is sent, and then the invitation row is updated. A missing user or
	    /// invitation throws ObjectNotFoundException.
	    /// </summary>
	    public static void UpdatePeerInvitationCreatedCode(int userId, string baseUrl)
	    {
			TaskManager.StartTask("USER", "UPDATE_PEER_INVITATION_CREATED_CODE");
			TaskManager.WriteParameter("PEER_ID", userId);
			try
			{
				var peer = GetUserInternally(userId);
				if (peer == null)
				{
					TaskManager.Write(string.Format("User with id = {0} not found.", userId));
					throw new ObjectNotFoundException(string.Format("User with id = {0} not found.", userId));
				}

				var randomPassword = GeneratePassword();
				var inviteCode = GenerateInviteCode(peer.Username, randomPassword);
				var url = baseUrl + HttpUtility.UrlEncode(inviteCode);

				// sendEmail is false, so no password-changed notice goes out for the random
				// password. A negative result aborts the re-invite.
				var changePasswordResult = ChangeUserPassword(userId, randomPassword, null, false);
				if (changePasswordResult < 0)
				{
					TaskManager.Write(string.Format("Change password for user {0} finished with errors.", userId));
					throw new Exception(string.Format("Change password for user {0} finished with errors.", userId));
				}

				var peerInvitation = GetPeerInvitationByUserId(userId);
				if (peerInvitation == null)
				{
					TaskManager.Write(string.Format("Peer invitation for user = {0} not found.", userId));
					throw new ObjectNotFoundException(string.Format("Peer invitation with for user = {0} not found.",
						userId));
				}

				var settingParts = GetCynedexPolicyParts(userId);
				int validity = Utils.GetPartsValueSafe<int>(settingParts, OrganizationSettingsIndex.PeerInviteValidityHours, 0);

				peerInvitation.InviteCode = inviteCode;
				// CreatedCode is truncated to midnight UTC but the expiry is not. With validity 48
				// it lands exactly two days after today's midnight.
				peerInvitation.CreatedCode = DateTime.UtcNow.Date;
				peerInvitation.ExpiredCode = peerInvitation.CreatedCode.AddHours(validity);

				SendPeerInvitationLetter(peer, userId, randomPassword, url);
				UpdatePeerInvitation(peerInvitation);
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
	    }

        /// <summary>
        /// Peer re-invite; never treated as self-created.
        /// </summary>
        public static void ReinvitePeer(int userId, string baseUrl)
        {
            InviteUserOrPeer(userId, baseUrl, false, true);
        }

        public static void ReInviteUser(int userId, string baseUrl, bool selfCreatedUser)
        {
            InviteUserOrPeer(userId, baseUrl, selfCreatedUser, false);
        }

        /// <summary>
        /// Decrypts an approval key made by SendAccountSelfCreatedApproveLetter and invites that
        /// user as self-created. Empty decrypted data throws ApplicationException.
        /// </summary>
        public static void InviteUser(string inviteKey)
        {
            var data = CryptoUtils.Decrypt(inviteKey);

            if (data.IsNullOrEmpty())
            {
                throw new ApplicationException("Invite data is wrong");
            }

            var dataArray = data.Split(',');
            var userId = int.Parse(dataArray[0]);
            // Everything after the first comma is joined back with no separator, so any comma
            // inside the URL is dropped.
            var baseUrl = dataArray.Skip(1).Aggregate("", (s, s1) => s + s1);

            InviteUserOrPeer(userId, baseUrl, true, false);
        }

        /// <summary>
        /// Resets the user's password to a random one and builds the invite URL from it.
        /// Self-created users get the invite letter, peers get the peer letter, and any other user
        /// gets no letter. Validity falls back to 24 hours here, unlike the 0 used by AddUserPeer.
        /// </summary>
        private static void InviteUserOrPeer(int userId, string baseUrl, bool selfCreatedUser, bool isPeer)
        {
            TaskManager.RunActionInsideTask("USER", isPeer ? "PEER_INVITATION_REINVITE_PEER" : "USER_INVITATION_INVITE", () =>
            {
                TaskManager.WriteParameter("USER_ID", userId);

                var user = GetUserInternally(userId);
                if (user == null)
                {
                    TaskManager.Write(string.Format("User with id = {0} not found.", userId));
                    throw new ObjectNotFoundException(string.Format("User with id = {0} not found.", userId));
                }

                var randomPassword = GeneratePassword();
                var inviteCode = GenerateInviteCode(user.Username, randomPassword);
                var url = baseUrl + HttpUtility.UrlEncode(inviteCode);

                var changePasswordResult = ChangeUserPassword(userId, randomPassword, null, false);
                if (changePasswordResult < 0)
                {
                    TaskManager.Write(string.Format("Change password for user {0} finished with errors.", userId));
                    throw new Exception(string.Format("Change password for user {0} finished with errors.", userId));
                }

                var settingParts = GetCynedexPolicyParts(userId);
                int validity = Utils.GetPartsValueSafe<int>(settingParts, OrganizationSettingsIndex.PeerInviteValidityHours, 24);

                DateTime createdCodeDate = DateTime.UtcNow;
                // Non-peer invitations get DateTime.MaxValue as expiry, so UserInvitationIsExpired
                // never reports them expired. Their UserInvitations row is created or updated in
                // place.
                DateTime expiredCodeDate = isPeer ? DateTime.UtcNow.AddHours(validity) : DateTime.MaxValue;

                if (isPeer)
                {
                    AddPeerInvitation(userId, inviteCode, createdCodeDate.Date, expiredCodeDate.Date);
                }
                else
                {
                    using (var db = new EnterpriseServerContext())
                    {
                        var invitation = db.UserInvitations.FirstOrDefault(i => i.UserId == userId);
                        if (invitation == null)
                        {
                            invitation = new TalleRex.EnterpriseServer.Base.Users.UserInvitation
                            {
                                InviteCode = inviteCode,
                                UserId = userId,
                                CreatedCode = createdCodeDate,
                                ExpiredCode = expiredCodeDate
                            };
                            db.UserInvitations.Add(invitation);
                        }
                        else
                        {
                            invitation.CreatedCode = createdCodeDate;
                            invitation.ExpiredCode = expiredCodeDate;
                            invitation.InviteCode = inviteCode;
                        }
                        db.SaveChanges();
                    }
                }

                if (selfCreatedUser)
                {
                    // Only a successfully sent letter activates the account and sets
                    // USER_INVITATION_SENT. On a negative result the user stays unchanged and the
                    // error is logged.
                    var result = SendAccountSelfCreatedInviteLetter(userId, url);
                    if (result >= 0)
                    {
                        ChangeUserStatusInternal(userId, UserStatus.Active);
                        UpdateUserInvitedSetting(user.Id, "true");
                    }
                    else
                        TaskManager.WriteError(string.Format("Error send Invitation. ErrorCode = {0}", result));
                }
                else if (isPeer)
                {
	                SendPeerInvitationLetter(user, userId, randomPassword, url);
                }
                return;
            });
        }

        /// <summary>
        /// Only a user still needing approval is rejected. The rejection letter is sent first, then
        /// the account is deleted directly in the data layer.
        /// </summary>
        public static void RejectUser(int userId, string reason)
        {
            TaskManager.RunActionInsideTask("USER", "REJECT_USER", () =>
            {
                var user = GetUser(userId);
                if (user.NeedApproving)
                {
                    SendAccountSelfCreatedRejectionLetter(userId, reason);
                    DataProvider.DeleteUser(SecurityContext.User.UserId, userId);
                }
                return;
            });
        }

		public static TalleRex.EnterpriseServer.Base.Users.PeerInvitation GetPeerInvitationByUserId(int userId)
		{
			TaskManager.StartTask("USER", "GET_PEER_INVITATION_BY_USER_ID", userId);
			try
			{
				return ObjectUtils.FillObjectFromDataReader<TalleRex.EnterpriseServer.Base.Users.PeerInvitation>(DataProvider.GetPeerInvitationByUserId(userId));
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

        public static TalleRex.EnterpriseServer.Base.Users.UserInvitation GetUserInvitationByUserId(int userId)
        {
            TalleRex.EnterpriseServer.Base.Users.UserInvitation result = null;
            TaskManager.RunActionInsideTask("USER", "GET_USER_INVITATION_BY_USER_ID", () =>
            {
                using (var db = new EnterpriseServerContext())
                {
                    result = db.UserInvitations.FirstOrDefault(i => i.UserId == userId);
                }
                return;
            });
            return result;
        }

	    /// <summary>
	    /// False when the peer has no temporary-password flag. With the flag set, a missing
	    /// invitation throws ObjectNotFoundException. Dates are compared, so an invitation whose
	    /// ExpiredCode is today stays valid until the UTC day ends.
	    /// </summary>
	    public static bool PeerInvitationIsExpired(int userId)
		{
			if (!IsSetTempPasswordForPeer(userId)) return false;

			var invitation = GetPeerInvitationByUserId(userId);
			if (invitation == null)
				throw new ObjectNotFoundException(string.Format("Invitation for user {0} not found", userId));

			return invitation.ExpiredCode < DateTime.UtcNow.Date;
		}

        /// <summary>
        /// Same rule for invited users, checked against the UserInvitations table instead of peer
        /// invitations.
        /// </summary>
        public static bool UserInvitationIsExpired(int userId)
		{
			if (!IsUserInvited(userId)) return false;

            using (var db = new EnterpriseServerContext())
            {
                var data = db.UserInvitations.FirstOrDefault(i => i.UserId == userId);
                if (data == null)
                    throw new ObjectNotFoundException(string.Format("Invitation for user {0} not found", userId));
                return data.ExpiredCode < DateTime.UtcNow.Date;
            }
		}

		/// <summary>
		/// True only when a peer invitation row exists and the temporary-password flag is still
		/// set.
		/// </summary>
		public static bool CanReinvitePeer(int peerId)
		{
			TaskManager.StartTask("USER", "CAN_REINVITE_PEER", peerId);
			try
			{
				return GetPeerInvitationByUserId(peerId) != null && IsSetTempPasswordForPeer(peerId);
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// A non-empty PEER_SET_TEMP_PASSWORD value means the peer still holds a temporary
		/// password.
		/// </summary>
		static bool IsSetTempPasswordForPeer(int peerId)
		{
			return !String.IsNullOrEmpty(GetUserSettings(peerId, UserSettings.PEER_SET_TEMP_PASSWORD)[UserSettings.PEER_SET_TEMP_PASSWORD]);
		}

		static bool IsUserInvited(int userId)
		{
			return !String.IsNullOrEmpty(GetUserSettings(userId, UserSettings.USER_INVITATION_SENT)[UserSettings.USER_INVITATION_SENT]);
		}

        /// <summary>
        /// Returns the CSS value of the user's GlobalMailTemplateCss group, read with the user as
        /// its own context. Every mail sent from this class passes it to MailHelper.SendMessage.
        /// </summary>
        public static string GetUserGlobalMailCSSSettings(int userId)
        {
            UserSettings settings = GetUserSettings(userId, userId, UserSettings.GlobalMailTemplateCss);
            if (settings == null)
                return null;

            return settings["CSS"];
        }

        public static string GetDefaultMailTemplateSubject(string name)
        {
            return Utils.GetEmbededResource(mailTemplateresourceName + name + ".subject");
        }

        /// <summary>
        /// A stored template is used only when its settings group has an HtmlBody. Otherwise every
        /// field comes from embedded resources named after the template, with a fixed sender,
        /// normal priority and no notification days.
        /// </summary>
        public static MailTemplateItem GetMailTemplate(int userId, string name)
        {
            MailTemplateItem item = new MailTemplateItem
            {
                Name = name
            };

            UserSettings settings = null;

            // A userId of 0 or less skips the settings read and always gets the built-in template.
            if (userId > 0)
                settings = GetUserSettings(userId, name);

            if (settings != null && settings["HtmlBody"] != null)
            {
                var enableLetter = settings["EnableLetter"];
                // A missing EnableLetter counts as enabled, and "1" is accepted besides boolean
                // text.
                item.Enable = (enableLetter == null || enableLetter == "1" /*for part templates without edit in admin-UI by mistake */|| Utils.ParseBool(enableLetter, false));
                item.Subject = settings["Subject"];
                item.From = settings["From"];
                item.To = settings["To"];
                item.CC = settings["CC"];
                item.HtmlBody = settings["HtmlBody"];
                item.TextBody = settings["TextBody"];
	            item.SmsBody = settings["SmsBody"];
                item.Priority = MailPriority.Normal;
                if (!String.IsNullOrEmpty(settings["Priority"]))
                {
                    // Parsing is case-insensitive, and a name that MailPriority does not define
                    // throws.
                    item.Priority = (MailPriority)Enum.Parse(typeof(MailPriority), settings["Priority"], true);
                }
                item.NoitificationDays = Utils.ParseInt(settings["NoitificationDays"],0);
                item.ResellerEnable = Utils.ParseBool(settings["EnableReseller"], false);
	            item.NoChangesHtmlBody = settings["NoChangesHtmlBody"];
	            item.NoChangesTextBody = settings["NoChangesTextBody"];
                item.AipLabelId = settings["AipLabelId"];
			}
            else
            {
                item.Enable = true;
                item.Subject = GetDefaultMailTemplateSubject(name);
                item.From = "support@HostingCompany.com";
                item.CC = "";
                item.HtmlBody = Utils.GetEmbededResource(mailTemplateresourceName + name + ".html");
                item.TextBody = Utils.GetEmbededResource(mailTemplateresourceName + name + ".txt");
	            item.SmsBody = Utils.GetEmbededResource(mailTemplateresourceName + name + ".sms");

	            item.NoChangesHtmlBody = Utils.GetEmbededResource(mailTemplateresourceName + name + mailTemplateNoChanges + ".html");
	            item.NoChangesTextBody = Utils.GetEmbededResource(mailTemplateresourceName + name + mailTemplateNoChanges + ".txt");
                item.Priority = MailPriority.Normal;
                item.NoitificationDays = 0;
                item.ResellerEnable = false;
            }

            return item;
        }

        /// <summary>
        /// Returns the template as stored for the user's owner, or null when the caller cannot read
        /// the user.
        /// </summary>
        public static MailTemplateItem GetDefaultMailTemplate(int userId, string name)
        {
            UserInfoInternal user = GetUser(userId);
            if (user == null) return null;

            return GetMailTemplate(user.OwnerId, name);
        }

        /// <summary>
        /// Saves the template as a settings group named after it. To, SmsBody, NoitificationDays
        /// and EnableReseller are written only when set, so GetMailTemplate otherwise reads them
        /// back as null or its defaults.
        /// </summary>
        public static int SetMailTemplate(int userId, MailTemplateItem template)
        {
            UserSettings settings = new UserSettings();
            settings.UserId = userId;
            settings.SettingsName = template.Name;
            settings["EnableLetter"] = template.Enable.ToString();
            settings["Subject"] = template.Subject;
            settings["From"] = template.From;
            if (!string.IsNullOrEmpty(template.To))
            {
                settings["To"] = template.To;
            }
            settings["CC"] = template.CC;
            settings["HtmlBody"] = template.HtmlBody;
            settings["TextBody"] = template.TextBody;
            if (!string.IsNullOrEmpty(template.SmsBody))
            {
                settings["SmsBody"] = template.SmsBody;
            }
            settings["Priority"] = template.Priority.ToString();
            settings["AipLabelId"] = template.AipLabelId;

            if (template.NoitificationDays > 0)
            {
                settings["NoitificationDays"] = template.NoitificationDays.ToString();
            }
            if (template.ResellerEnable)
            {
                settings["EnableReseller"] = template.ResellerEnable.ToString();
            }
            return UpdateUserSettings(settings);
        }

        /// <summary>
        /// Each self-created letter builds its own model and returns ERROR_USER_NOT_FOUND when the
        /// model has no user; SendAccountSelfCreatedLetters does the rest.
        /// </summary>
        public static int SendAccountSelfCreatedLetter(int userId)
        {
            var model = AccountSelfCreatedLetterExtension.GetModel(userId, true);

            if (model.User == null)
                return BusinessErrorCodes.ERROR_USER_NOT_FOUND;

            return SendAccountSelfCreatedLetters(
                userId,
                "AccountSelfCreatedLetter",
                model,
                model.User,
                model.User.Email
                );
        }

        /// <summary>
        /// Builds two links from baseApproveUrl: a login link with an invite parameter, and an
        /// approval API link on the same host. The API link's key is the encrypted
        /// "userId,loginLink" that InviteUser decodes. The letter goes to user 1's e-mail, not to
        /// the new user.
        /// </summary>
        public static int SendAccountSelfCreatedApproveLetter(int userId, string baseApproveUrl)
        {
            var uri = new Uri(baseApproveUrl);

            var resellerInfo = GetUser(1);

            var approveUrl = uri.Scheme + "://" + uri.Authority + uri.AbsolutePath + "?pid=Login&invite=";

            var key = HttpUtility.UrlEncode(CryptoUtils.Encrypt(String.Format("{0},{1}", userId, approveUrl)));
            var keyUrl = uri.Scheme + "://" + uri.Authority + "/api/Customers/Approve?key=" + key;

            var model = AccountSelfCreatedApproveLetterExtension.GetModel(userId, baseApproveUrl, keyUrl);

            if (model.User == null)
                return BusinessErrorCodes.ERROR_USER_NOT_FOUND;

            return SendAccountSelfCreatedLetters(
                userId,
                "AccountSelfCreatedApproveLetter",
                model,
                model.User,
                resellerInfo.Email
                );
        }

        public static int SendAccountSelfCreatedInviteLetter(int userId, string inviteUrl)
        {
            var model = AccountSelfCreatedInviteLetterExtension.GetModel(userId, inviteUrl);

            if (model.User == null)
                return BusinessErrorCodes.ERROR_USER_NOT_FOUND;

            return SendAccountSelfCreatedLetters(
                userId,
                "AccountSelfCreatedInviteLetter",
                model,
                model.User,
                model.User.Email
                );
        }

        public static int SendAccountSelfCreatedRejectionLetter(int userId, string reason)
        {
            var model = AccountSelfCreatedRejectionLetterExtension.GetModel(userId, true, reason);

            if (model.User == null)
                return BusinessErrorCodes.ERROR_USER_NOT_FOUND;

            return SendAccountSelfCreatedLetters(
                userId,
                "AccountSelfCreatedRejectionLetter",
                model,
                model.User,
                model.User.Email
                );
        }

        /// <summary>
        /// Common sender: the template named mailTemplateCode for userId, the format from the
        /// user's HtmlMail, and subject and body evaluated against the model. The MailHelper result
        /// is returned as this method's result.
        /// </summary>
        private static int SendAccountSelfCreatedLetters(int userId, string mailTemplateCode,
            StatementModel model, UserInfoInternal user, string email)
        {
            MailTemplateItem template = GetMailTemplate(userId, mailTemplateCode);

            var from = template.From;
            var cc = template.CC;
            var subject = template.Subject;
            var isHtmlMail = user.HtmlMail;
            var body = isHtmlMail ? template.HtmlBody : template.TextBody;
            var priority = template.Priority;
            var mailTo = email;

            var templateHashtable = model.GetTemplateHashtable();

            subject = PackageController.EvaluateTemplate(subject, templateHashtable);
            body = PackageController.EvaluateTemplate(body, templateHashtable);

            TaskManager.WriteParameter("to", mailTo);
            TaskManager.WriteParameter("subject", subject);

            return MailHelper.SendMessage(from, mailTo, cc, subject, body, GetUserGlobalMailCSSSettings(userId), priority, isHtmlMail);
        }



		/// <summary>
		/// Returns null when the user has no policy string, and DateTime.MaxValue when
		/// PasswordNeverExpires is set. Otherwise it returns PasswordChanged plus the policy's age
		/// in days, or null when the change time is unknown. Example: a change on day 0 with age 90
		/// gives day 90; with the -1 fallback the date is one day before the change.
		/// </summary>
		public static DateTime? GetPeerExpirationPasswordDate(int peerId)
		{
			TaskManager.StartTask("USER", "GET_PEER_EXPIRATION_PASSWORD_DATE");
			TaskManager.WriteParameter("PEER_ID", peerId);
			try
			{
				var passwordPolicy = GetUserSettings(peerId, UserSettings.TALLEREX_POLICY);

                var passwordAge = -1;
				if (string.IsNullOrEmpty(passwordPolicy[UserSettings.PasswordPolicy]))
				{
					return null;
				}
				var passwordPolicyStr = passwordPolicy[UserSettings.PasswordPolicy];
				//  0;   1;   2;   3;   4;   5;    6;     7;     8;     9;    10;    11;    12;     13;     14;     15;    16;     17;     18;     19;     20
				//{0};{1};{2};{3};{4};{5};{6:N0};{7:N0};{8:N0};{9:N0};{10:N0};{11:N0};{12:N0};{13:N0};{14:N0};{15:N0};{16:N0};{17:N0};{18:N0};{19:N0};{20:N0}
				try
				{
					passwordAge = Utils.GetPartsValueSafe<int>(passwordPolicyStr.Split(';'), OrganizationSettingsIndex.PasswordNotifyDaysBeforeExpiry, -1);	// password age
				}
				catch (Exception ex)
				{
					TaskManager.WriteError(ex, "Error getting Password Policy from TalleRex Policy");
				}

				var userSettings = GetUserSettings(peerId, UserSettings.PasswordNeverExpires);
				if (userSettings?.SettingsArray != null && userSettings.GetBool(UserSettings.PasswordNeverExpires))
				{
					return DateTime.MaxValue;
				}

				var user = GetUser(peerId);
				var passwordChange = user?.PasswordChanged;
				return passwordChange?.AddDays(passwordAge);
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Resets a peer's password to a random one, marks it temporary and sends a reset link to
		/// contactTo by e-mail or SMS. Errors are not thrown; they are logged and added to the
		/// returned ResultObject.
		/// </summary>
		public static ResultObject SendPeerResetNotification(int peerId, string reason, string contactTo, bool sendAsEmail, string baseUrl)
		{
			var res = TaskManager.StartResultTask<ResultObject>("USER", "SEND_PEER_RESET_PASSWORD_NOTIFICATION");
			TaskManager.WriteParameter("PEER_ID", peerId);
			TaskManager.WriteParameter("REASON", reason);
			TaskManager.WriteParameter("CONTACT_TO", contactTo);
			TaskManager.WriteParameter("SEND_AS_EMAIL", sendAsEmail);
			try
			{
				var peer = GetUser(peerId);
				if (peer == null)
				{
					throw new ObjectNotFoundException(string.Format("Peer with id = {0} not found.", peerId));
				}

				var randomPassword = GeneratePassword();
				ChangeUserPassword(peerId, randomPassword, null, false);
				UpdatePeerPasswordSetting(peer.UserId, "true");

				string url = GeneratePeerResetUrl(baseUrl, peer.UserName, randomPassword);

				if (sendAsEmail)
				{
					SendUserNotificationEmail(peer, reason, contactTo, url);
				}
				else
				{
					SendUserNotificationSms(peer, reason, contactTo, url);
				}
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
				TaskManager.CompleteResultTask(res);
				res.AddError("", ex);
				return res;
			}

			TaskManager.CompleteResultTask();
			return res;
		}

		/// <summary>
		/// Uses user 1's UserPeerPasswordResetLetter template with the reset link shown, and
		/// exposes the peer to the template as "user". A non-zero send result throws.
		/// </summary>
		static void SendUserNotificationEmail(UserInfo user, string reason, string mailTo, string resetUrl)
		{
            MailTemplateItem template = GetMailTemplate(1, "UserPeerPasswordResetLetter");

			string from = template.From;
			string subject = template.Subject;
		    var isHtmlMail = user.HtmlMail;
			string body = isHtmlMail ? template.HtmlBody : template.TextBody;

			var model = new UserPasswordLetter
			{
				PasswordResetLink = resetUrl,
				ShowPasswordResetLink = true
			};

			var templateHashtable = model.GetTemplateHashtable();
			templateHashtable.AddProviderTitle(user.Id);
			templateHashtable.AddLogoUrl(user.Id);
			templateHashtable["user"] = user;

			body = PackageController.EvaluateTemplate(body, templateHashtable);

            var result = MailHelper.SendMessage(from, mailTo, subject, body, GetUserGlobalMailCSSSettings(user.Id), isHtmlMail);
			if (result != 0)
			{
				throw new Exception($"Send email finished with error. Error code - {result}");
			}
		}

		/// <summary>
		/// Same encrypted form as invite codes with a third part, "peerreset", appended.
		/// AuthenticateUserWithInviteCode reads only the first two parts.
		/// </summary>
		static string GeneratePeerResetUrl(string baseUrl, string userName, string userPassword)
		{
			var inviteCode = HttpUtility.UrlEncode(CryptoUtils.Encrypt(userName + "&" + userPassword + "&peerreset"));
			return (baseUrl + inviteCode);
		}
		/// <summary>
		/// The user's country is passed only when the target number is the user's SecondaryPhone;
		/// for any other number, null goes to SendSms.
		/// </summary>
		static void SendUserNotificationSms(UserInfo user, string reason, string phoneTo, string resetUrl)
		{
            MailTemplateItem template = GetMailTemplate(1, "UserPeerPasswordResetLetter");

			var body = template.SmsBody;

			var model = new UserPasswordLetter
			{
				PasswordResetLink = resetUrl
			};

			var templateHashtable = model.GetTemplateHashtable();
			templateHashtable["user"] = user;
			templateHashtable.AddProviderTitle(user.Id);
			templateHashtable.AddLogoUrl(user.Id);
			body = PackageController.EvaluateTemplate(body, templateHashtable);

            var country = phoneTo == user.SecondaryPhone ? user.Country : null;// null принимается, если передается номер не SecondaryPhone
			var smsMessage = OrganizationController.SendSms(phoneTo, body, country);
			if (smsMessage.Status == MessageResource.StatusEnum.Failed || smsMessage.Status == MessageResource.StatusEnum.Undelivered)
			{
				if (!String.IsNullOrEmpty(smsMessage.ErrorMessage))
				{
					throw new Exception(smsMessage.ErrorMessage);
				}
				throw new Exception("Unknown exception from Twilio.Rest.Api.V2010.Account.MessageResource.Create." +
									$" Status - {smsMessage.Status}." +
									$" ErrorCode - {smsMessage.ErrorCode}.");
			}
		}

	    public static string GetExternalLoginIdentity(ExternalLoginType type, int userId)
	    {
	        return DataProvider.GetUserExternalLoginIdentity(type, userId);
        }
        public static bool AnyExternalLoginIdentity(int userId)
	    {
	      return  DataProvider.AnyExternalLoginIdentity(userId);
	    }

        /// <summary>
        /// External logins can be linked or unlinked only for the caller's own account. Any other
        /// id throws ERROR_CANT_CHANGE_EXTERNALLOGINASSOCIATION.
        /// </summary>
        public static void AssociateExternalLogin(ExternalLoginType type, int userId, string identity)
        {
            if (userId != SecurityContext.User.UserId)
            {
                //Нельзя менять...
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_CANT_CHANGE_EXTERNALLOGINASSOCIATION);
            }

            DataProvider.AssociateUserExternalLogin(type, userId, identity);            
        }

	    public static void DissociateExternalLogin(ExternalLoginType type, int userId)
	    {
            if (userId != SecurityContext.User.UserId)
            {
                //Нельзя менять...
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_CANT_CHANGE_EXTERNALLOGINASSOCIATION);                
            }

            DataProvider.DissociateUserExternalLogin(type, userId);
	    }

        /// <summary>
        /// Resolves the user id linked to the external identity and returns that user with
        /// PasswordHash copied, or null when no link exists.
        /// </summary>
        public static UserInfo GetUserInfoByExternalIdentity(ExternalLoginType type, string identity)
        {
            var id = DataProvider.GetUserIdByByExternalIdentity(type, identity);
            if (id == null)
            {
                return null;
            }

            var user = GetUser(DataProvider.GetUserByIdInternally(id.Value));
            return new UserInfo(user) { PasswordHash = user.Password };
        }

	    /// <summary>
	    /// Records the message as an error in a USER task of its own.
	    /// </summary>
	    public static void UserLoginError(string message)
	    {
            TaskManager.StartTask("USER", "UserLoginError");
            try
            {
                TaskManager.WriteError(message);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
	    }

        /// <summary>
        /// True when the schema exists and the database version is above 2000. Any failure, such as
        /// a missing connection, is written to the Windows Application event log and reported as
        /// false instead of being thrown.
        /// </summary>
        public static bool AreTablesCreated()
        {
            try
            {
                return DataProvider.AreTablesCreated() && DataProvider.GetDatabaseVersion() > 2000;

            }
            catch (Exception exc)
            {
                //LOG
                using (var eventLog = new System.Diagnostics.EventLog("Application"))
                {
                    eventLog.Source = "Application";
                    eventLog.WriteEntry("TalleRex error - AreTablesCreated. Can't connect to DB to understand the tables are created. Error: " + exc.Message + ".",
                    System.Diagnostics.EventLogEntryType.Error);
                }
                return false;
            }
        }
    }
}
