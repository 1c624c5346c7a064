/*
 * Forwards operations on organization users to a remote service as HTTP POST requests, one
 * endpoint per operation under the "esOrganizations/" path that EnviromentHelper.GetUri resolves.
 * Most operations come as a pair: the Async method awaits SendPostRequestAsync directly, and its
 * blocking twin wraps the same call in AsyncHelpers.RunSync. Both forms unpack the returned
 * ApiResponse the same way: if IsSuccess is false they throw the exception that GetException
 * yields, otherwise they return Data, or nothing for void operations. Most arguments travel as an
 * anonymous object whose member names repeat the parameter names, so these identifiers fix the
 * field names the service receives.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{

    public partial class esOrganizations : ServiceProxy
    {
        /// <summary>
        /// Blocks the calling thread until the POST completes and returns the photo bytes from the
        /// response's Data. No length or format check is made here, so the caller gets Data exactly
        /// as it arrived.
        /// </summary>
        public byte[] GetUserThumbnailPhoto(int itemId, int accountId)
        {
            // Despite its name, the local task holds the finished ApiResponse, not a Task, because
            // RunSync has already waited. The explicit ApiResponse<byte[]> type argument lets
            // RunSync hand back that unwrapped response.
            var task = AsyncHelpers.RunSync<ApiResponse<byte[]>>(() => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esOrganizations/GetUserThumbnailPhoto"), new { itemId = itemId, accountId = accountId }));
            // Failure is signalled by IsSuccess rather than by the send throwing, so it has to be
            // turned into an exception here. Without this check, Data from a failed call would be
            // returned as though it were valid.
            if (task.IsSuccess == false)
            {
                // Throwing the object GetException returns makes the stack trace start in this
                // method, not at the point where the failure was detected.
                throw task.GetException();
            }
            // Reached only when IsSuccess is true, so Data comes from a successful response.
            return task.Data;
        }

        /// <summary>
        /// Sends the same request and applies the same error handling as GetUserThumbnailPhoto, but
        /// awaits the send, so no thread is held while the POST is in flight.
        /// </summary>
        public async Task<byte[]> GetUserThumbnailPhotoAsync(int itemId, int accountId)
        {
            var task = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esOrganizations/GetUserThumbnailPhoto"), new { itemId = itemId, accountId = accountId });
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            return task.Data;
        }

        /// <summary>
        /// Sends the whole set of general profile and policy fields in one request. Each argument
        /// maps to a payload member of the same name, including the password. The nullable
        /// organizationLocationId, deviceProfileOverride and exclusionReasonMFAComplianceUpdatedBy
        /// go out as null when unset. The int result is returned as Data without interpretation;
        /// only IsSuccess false counts as failure.
        /// </summary>
        public int SetUserGeneralSettings(int itemId, int accountId, string displayName, string password, string alternateEmail, bool hideAddressBook, bool disabled, bool locked, bool excludeFromIUReport, string firstName, string initials, string lastName, string address, string city, string state, string zip, string country, string jobTitle, string company, string department, string office, string managerAccountName, string businessPhone, string fax, string homePhone, string mobilePhone, string extension1, string directPhone, string extension2, string pager, string webPage, string notes, string externalEmail, string subscriberNumber, int levelId, bool isVIP, bool userMustChangePassword, bool passwordNeverExpires, int? organizationLocationId, string twoFactorProvider, bool excludeFromMaichimpSync, int? deviceProfileOverride, bool autoRenewPassword, bool savePasswordToVault, bool excludeFromUsersWithoutManagerReport, bool excludeFromMFACompliance, string exclusionReasonMFACompliance, int? exclusionReasonMFAComplianceUpdatedBy, bool excludeFromMFAEnforcement, bool excludeFromBlockLegacyAuthentication, bool ignoreOversizedMailboxCondition)
        {
            // Members are matched by name, not by position. A new parameter must therefore be
            // added to the signature, to this anonymous object and to the one in
            // SetUserGeneralSettingsAsync, or the service never receives it.
            var task = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SetUserGeneralSettings"), new { itemId = itemId, accountId = accountId, displayName = displayName, password = password, alternateEmail = alternateEmail, hideAddressBook = hideAddressBook, disabled = disabled, locked = locked, excludeFromIUReport = excludeFromIUReport, firstName = firstName, initials = initials, lastName = lastName, address = address, city = city, state = state, zip = zip, country = country, jobTitle = jobTitle, company = company, department = department, office = office, managerAccountName = managerAccountName, businessPhone = businessPhone, fax = fax, homePhone = homePhone, mobilePhone = mobilePhone, extension1 = extension1, directPhone = directPhone, extension2 = extension2, pager = pager, webPage = webPage, notes = notes, externalEmail = externalEmail, subscriberNumber = subscriberNumber, levelId = levelId, isVIP = isVIP, userMustChangePassword = userMustChangePassword, passwordNeverExpires = passwordNeverExpires, organizationLocationId = organizationLocationId, twoFactorProvider = twoFactorProvider, excludeFromMaichimpSync = excludeFromMaichimpSync, deviceProfileOverride = deviceProfileOverride, autoRenewPassword = autoRenewPassword, savePasswordToVault = savePasswordToVault, excludeFromUsersWithoutManagerReport = excludeFromUsersWithoutManagerReport, excludeFromMFACompliance = excludeFromMFACompliance, exclusionReasonMFACompliance = exclusionReasonMFACompliance, exclusionReasonMFAComplianceUpdatedBy = exclusionReasonMFAComplianceUpdatedBy, excludeFromMFAEnforcement = excludeFromMFAEnforcement, excludeFromBlockLegacyAuthentication = excludeFromBlockLegacyAuthentication, ignoreOversizedMailboxCondition = ignoreOversizedMailboxCondition }));
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            return task.Data;
        }

        /// <summary>
        /// Async twin of SetUserGeneralSettings. Its anonymous object must stay member-for-member
        /// identical to the blocking version so that both forms send the same fields.
        /// </summary>
        public async Task<int> SetUserGeneralSettingsAsync(int itemId, int accountId, string displayName, string password, string alternateEmail, bool hideAddressBook, bool disabled, bool locked, bool excludeFromIUReport, string firstName, string initials, string lastName, string address, string city, string state, string zip, string country, string jobTitle, string company, string department, string office, string managerAccountName, string businessPhone, string fax, string homePhone, string mobilePhone, string extension1, string directPhone, string extension2, string pager, string webPage, string notes, string externalEmail, string subscriberNumber, int levelId, bool isVIP, bool userMustChangePassword, bool passwordNeverExpires, int? organizationLocationId, string twoFactorProvider, bool excludeFromMaichimpSync, int? deviceProfileOverride, bool autoRenewPassword, bool savePasswordToVault, bool excludeFromUsersWithoutManagerReport, bool excludeFromMFACompliance, string exclusionReasonMFACompliance, int? exclusionReasonMFAComplianceUpdatedBy, bool excludeFromMFAEnforcement, bool excludeFromBlockLegacyAuthentication, bool ignoreOversizedMailboxCondition)
        {
            var task = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SetUserGeneralSettings"), new { itemId = itemId, accountId = accountId, displayName = displayName, password = password, alternateEmail = alternateEmail, hideAddressBook = hideAddressBook, disabled = disabled, locked = locked, excludeFromIUReport = excludeFromIUReport, firstName = firstName, initials = initials, lastName = lastName, address = address, city = city, state = state, zip = zip, country = country, jobTitle = jobTitle, company = company, department = department, office = office, managerAccountName = managerAccountName, businessPhone = businessPhone, fax = fax, homePhone = homePhone, mobilePhone = mobilePhone, extension1 = extension1, directPhone = directPhone, extension2 = extension2, pager = pager, webPage = webPage, notes = notes, externalEmail = externalEmail, subscriberNumber = subscriberNumber, levelId = levelId, isVIP = isVIP, userMustChangePassword = userMustChangePassword, passwordNeverExpires = passwordNeverExpires, organizationLocationId = organizationLocationId, twoFactorProvider = twoFactorProvider, excludeFromMaichimpSync = excludeFromMaichimpSync, deviceProfileOverride = deviceProfileOverride, autoRenewPassword = autoRenewPassword, savePasswordToVault = savePasswordToVault, excludeFromUsersWithoutManagerReport = excludeFromUsersWithoutManagerReport, excludeFromMFACompliance = excludeFromMFACompliance, exclusionReasonMFACompliance = exclusionReasonMFACompliance, exclusionReasonMFAComplianceUpdatedBy = exclusionReasonMFAComplianceUpdatedBy, excludeFromMFAEnforcement = excludeFromMFAEnforcement, excludeFromBlockLegacyAuthentication = excludeFromBlockLegacyAuthentication, ignoreOversizedMailboxCondition = ignoreOversizedMailboxCondition });
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            return task.Data;
        }

        /// <summary>
        /// A void operation: it uses the non-generic SendPostRequestAsync, so there is no Data to
        /// return and success is known only from IsSuccess. The ten slots go out under the fixed
        /// names custom1 through custom10, and null strings are passed through as null.
        /// </summary>
        public void UpdateUserCustomData(int itemId, int accountId, string custom1, string custom2, string custom3, string custom4, string custom5, string custom6, string custom7, string custom8, string custom9, string custom10)
        {
            // RunSync takes its type from the non-generic send here, unlike the generic calls in
            // this class that name ApiResponse<T> explicitly.
            var task = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateUserCustomData"), new { itemId = itemId, accountId = accountId, custom1 = custom1, custom2 = custom2, custom3 = custom3, custom4 = custom4, custom5 = custom5, custom6 = custom6, custom7 = custom7, custom8 = custom8, custom9 = custom9, custom10 = custom10 }));
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
        }

        /// <summary>
        /// Async form of UpdateUserCustomData. It completes without a value once IsSuccess has been
        /// confirmed, and otherwise throws.
        /// </summary>
        public async Task UpdateUserCustomDataAsync(int itemId, int accountId, string custom1, string custom2, string custom3, string custom4, string custom5, string custom6, string custom7, string custom8, string custom9, string custom10)
        {
            var task = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateUserCustomData"), new { itemId = itemId, accountId = accountId, custom1 = custom1, custom2 = custom2, custom3 = custom3, custom4 = custom4, custom5 = custom5, custom6 = custom6, custom7 = custom7, custom8 = custom8, custom9 = custom9, custom10 = custom10 });
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
        }

        /// <summary>
        /// Writes a single date-valued property of one account, chosen by the UserProperty
        /// argument. Because value is a nullable DateTime, a null is sent as it stands, and this
        /// wrapper assigns it no meaning of its own.
        /// </summary>
        public void AddOrUpdateOrganizationUserDateProperty(int accountId, EnterpriseServer.Base.HostedSolution.UserProperty property, DateTime? value)
        {
            // The payload carries accountId, property and value under those names; how the enum
            // and the date are encoded depends on the serializer behind SendPostRequestAsync.
            var task = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/AddOrUpdateOrganizationUserDateProperty"), new { accountId = accountId, property = property, value = value }));
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
        }

        /// <summary>
        /// Async form of AddOrUpdateOrganizationUserDateProperty, with the same three-member
        /// payload and the same IsSuccess check.
        /// </summary>
        public async Task AddOrUpdateOrganizationUserDatePropertyAsync(int accountId, EnterpriseServer.Base.HostedSolution.UserProperty property, DateTime? value)
        {
            var task = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/AddOrUpdateOrganizationUserDateProperty"), new { accountId = accountId, property = property, value = value });
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
        }

        /// <summary>
        /// Unlike the other operations, this one sends the bare userId integer as the body instead
        /// of an anonymous object. The request therefore carries no member name, only the id
        /// itself.
        /// </summary>
        public UserSettings GetHostedOrganizationPolicy(int userId)
        {
            // The second type argument is object, so passing the int boxes it. A change to the
            // payload shape would have to be made here and in GetHostedOrganizationPolicyAsync
            // together.
            var task = AsyncHelpers.RunSync<ApiResponse<UserSettings>>(() => SendPostRequestAsync<UserSettings, object>(EnviromentHelper.GetUri("esOrganizations/GetHostedOrganizationPolicy"), userId));
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            return task.Data;
        }

        /// <summary>
        /// Async form; it sends the same bare-integer body as GetHostedOrganizationPolicy and
        /// returns the UserSettings from Data.
        /// </summary>
        public async Task<UserSettings> GetHostedOrganizationPolicyAsync(int userId)
        {
            var task = await SendPostRequestAsync<UserSettings, object>(EnviromentHelper.GetUri("esOrganizations/GetHostedOrganizationPolicy"), userId);
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            return task.Data;
        }

        /// <summary>
        /// Takes the same accountId and UserProperty pair that
        /// AddOrUpdateOrganizationUserDateProperty sends. Because the result type is DateTime?, a
        /// null Data is returned as null rather than treated as an error; only IsSuccess decides
        /// failure.
        /// </summary>
        public DateTime? GetOrganizationUserDateProperty(int accountId, EnterpriseServer.Base.HostedSolution.UserProperty property)
        {
            // ApiResponse<DateTime?> must match the generic argument of the send so that Data
            // keeps its nullable type.
            var task = AsyncHelpers.RunSync<ApiResponse<DateTime?>>(() => SendPostRequestAsync<DateTime?, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUserDateProperty"), new { accountId = accountId, property = property }));
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            return task.Data;
        }

        public async Task<DateTime?> GetOrganizationUserDatePropertyAsync(int accountId, EnterpriseServer.Base.HostedSolution.UserProperty property)
        {
            var task = await SendPostRequestAsync<DateTime?, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUserDateProperty"), new { accountId = accountId, property = property });
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            return task.Data;
        }

        /// <summary>
        /// String counterpart of GetOrganizationUserDateProperty, at its own endpoint. A null or
        /// empty string in Data is returned unchanged.
        /// </summary>
        public string GetOrganizationUserStringProperty(int accountId, EnterpriseServer.Base.HostedSolution.UserProperty property)
        {
            var task = AsyncHelpers.RunSync<ApiResponse<string>>(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUserStringProperty"), new { accountId = accountId, property = property }));
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            return task.Data;
        }

        public async Task<string> GetOrganizationUserStringPropertyAsync(int accountId, EnterpriseServer.Base.HostedSolution.UserProperty property)
        {
            var task = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUserStringProperty"), new { accountId = accountId, property = property });
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            return task.Data;
        }

        /// <summary>
        /// String counterpart of AddOrUpdateOrganizationUserDateProperty. It uses the same
        /// accountId and property key shape as GetOrganizationUserStringProperty, and a null value
        /// is sent as null.
        /// </summary>
        public void AddOrUpdateOrganizationUserStringProperty(int accountId, EnterpriseServer.Base.HostedSolution.UserProperty property, string value)
        {
            var task = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/AddOrUpdateOrganizationUserStringProperty"), new { accountId = accountId, property = property, value = value }));
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
        }

        public async Task AddOrUpdateOrganizationUserStringPropertyAsync(int accountId, EnterpriseServer.Base.HostedSolution.UserProperty property, string value)
        {
            var task = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/AddOrUpdateOrganizationUserStringProperty"), new { accountId = accountId, property = property, value = value });
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
        }

        /// <summary>
        /// No accountId is sent. The payload carries only itemId and two office strings, under the
        /// names office and oldOffice, so the order of the last two arguments decides which string
        /// the service sees as the old one. For example, SetUsersOffice(5, "B", "A") sends office
        /// "B" and oldOffice "A".
        /// </summary>
        public void SetUsersOffice(int itemId, string office, string oldOffice)
        {
            // This operation has no result, so only IsSuccess is checked after RunSync returns.
            var task = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetUsersOffice"), new { itemId = itemId, office = office, oldOffice = oldOffice }));
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
        }

        public async Task SetUsersOfficeAsync(int itemId, string office, string oldOffice)
        {
            var task = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetUsersOffice"), new { itemId = itemId, office = office, oldOffice = oldOffice });
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
        }

        /// <summary>
        /// Returns the int from Data as received. No value of it is treated as failure here; only
        /// IsSuccess false raises an exception.
        /// </summary>
        public int SetUserServiceLevel(int itemId, int accountId, int levelId)
        {
            var task = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SetUserServiceLevel"), new { itemId = itemId, accountId = accountId, levelId = levelId }));
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            return task.Data;
        }

        public async Task<int> SetUserServiceLevelAsync(int itemId, int accountId, int levelId)
        {
            var task = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SetUserServiceLevel"), new { itemId = itemId, accountId = accountId, levelId = levelId });
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            return task.Data;
        }

        /// <summary>
        /// Takes the same three arguments as SetUserServiceLevel but posts to a separate endpoint
        /// and returns an array of ServiceLevelMissingLicense. The array is passed back as Data, so
        /// an empty or null array reaches the caller unchanged.
        /// </summary>
        public ServiceLevelMissingLicense[] GetUserServiceLevelMissingLicenses(int itemId, int accountId, int levelId)
        {
            var task = AsyncHelpers.RunSync<ApiResponse<ServiceLevelMissingLicense[]>>(() => SendPostRequestAsync<ServiceLevelMissingLicense[], object>(EnviromentHelper.GetUri("esOrganizations/GetUserServiceLevelMissingLicenses"), new { itemId = itemId, accountId = accountId, levelId = levelId }));
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            return task.Data;
        }

        public async Task<ServiceLevelMissingLicense[]> GetUserServiceLevelMissingLicensesAsync(int itemId, int accountId, int levelId)
        {
            var task = await SendPostRequestAsync<ServiceLevelMissingLicense[], object>(EnviromentHelper.GetUri("esOrganizations/GetUserServiceLevelMissingLicenses"), new { itemId = itemId, accountId = accountId, levelId = levelId });
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            return task.Data;
        }

        /// <summary>
        /// Sends the whole accountIds array together with one managerAccountId in a single request,
        /// so one call covers many accounts. The array is not checked here for null, empty or
        /// duplicate ids before it is sent.
        /// </summary>
        public int SetUsersManager(int itemId, int[] accountIds, int managerAccountId)
        {
            // The int[] goes into the payload as the member accountIds; the int returned from Data
            // is not interpreted.
            var task = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SetUsersManager"), new { itemId = itemId, accountIds = accountIds, managerAccountId = managerAccountId }));
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            return task.Data;
        }

        public async Task<int> SetUsersManagerAsync(int itemId, int[] accountIds, int managerAccountId)
        {
            var task = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SetUsersManager"), new { itemId = itemId, accountIds = accountIds, managerAccountId = managerAccountId });
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            return task.Data;
        }

        /// <summary>
        /// The principal name string and the InheritUPN value are sent without local validation, so
        /// any rejection shows up only as IsSuccess false and the resulting exception.
        /// </summary>
        public int SetUserPrincipalName(int itemId, int accountId, string userPrincipalName, InheritUPN inherit)
        {
            var task = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SetUserPrincipalName"), new { itemId = itemId, accountId = accountId, userPrincipalName = userPrincipalName, inherit = inherit }));
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            return task.Data;
        }

        public async Task<int> SetUserPrincipalNameAsync(int itemId, int accountId, string userPrincipalName, InheritUPN inherit)
        {
            var task = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SetUserPrincipalName"), new { itemId = itemId, accountId = accountId, userPrincipalName = userPrincipalName, inherit = inherit });
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            return task.Data;
        }

        /// <summary>
        /// Returns a ResultObject instead of an int. Whenever IsSuccess is true, that object comes
        /// back as Data, and the caller has to read its contents for the outcome the service
        /// reports. The photo bytes travel in the payload under the name photo, unchecked for size
        /// or format.
        /// </summary>
        public ResultObject SetUserThumbnailPhoto(int itemId, int accountId, byte[] photo)
        {
            var task = AsyncHelpers.RunSync<ApiResponse<ResultObject>>(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esOrganizations/SetUserThumbnailPhoto"), new { itemId = itemId, accountId = accountId, photo = photo }));
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            return task.Data;
        }

        public async Task<ResultObject> SetUserThumbnailPhotoAsync(int itemId, int accountId, byte[] photo)
        {
            var task = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esOrganizations/SetUserThumbnailPhoto"), new { itemId = itemId, accountId = accountId, photo = photo });
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            return task.Data;
        }

        /// <summary>
        /// The new password is sent in the payload next to itemId and accountId, with no local
        /// checks on its length or content. The int in Data is returned as is.
        /// </summary>
        public int SetUserPassword(int itemId, int accountId, string password)
        {
            var task = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SetUserPassword"), new { itemId = itemId, accountId = accountId, password = password }));
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            return task.Data;
        }

        public async Task<int> SetUserPasswordAsync(int itemId, int accountId, string password)
        {
            var task = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SetUserPassword"), new { itemId = itemId, accountId = accountId, password = password });
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            return task.Data;
        }

        /// <summary>
        /// The filter column, filter value, sort column and includeMailboxes flag are all sent as
        /// given. No filtering or sorting happens in this method, so the OrganizationUser array
        /// comes back in the order it was received.
        /// </summary>
        public OrganizationUser[] SearchAccounts(int itemId, string filterColumn, string filterValue, string sortColumn, bool includeMailboxes)
        {
            // The blocking wrapper is the only form of this operation in this class, so a call
            // here holds the thread for the whole search.
            var task = AsyncHelpers.RunSync<ApiResponse<OrganizationUser[]>>(() => SendPostRequestAsync<OrganizationUser[], object>(EnviromentHelper.GetUri("esOrganizations/SearchAccounts"), new { itemId = itemId, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn, includeMailboxes = includeMailboxes }));
            if (task.IsSuccess == false)
            {
                throw task.GetException();
            }
            // Data may be null or empty when no accounts match; both are returned as they are,
            // without an exception.
            return task.Data;
        }
    }
}
