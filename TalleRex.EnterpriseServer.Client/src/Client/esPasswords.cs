/*
 * Client-side proxy that turns each password-vault operation into an HTTP POST to an endpoint
 * under the esPasswords path, with the address resolved by EnviromentHelper.GetUri. Every
 * operation comes as a pair: an async method that awaits SendPostRequestAsync from the
 * ServiceProxy base, and a blocking twin that runs the same call through AsyncHelpers.RunSync. The
 * arguments are sent in one of three shapes: packed into an anonymous object, posted as a bare
 * value when there is only one, or replaced by an empty object when there are none. The result's
 * IsSuccess flag is then checked, and the method either throws result.GetException() or hands back
 * result.Data. None of these methods reads or writes fields of its own, so they can be called in
 * any order.
 */
using System;
using System.Threading.Tasks;
using System.Data.Common;

using TalleRex.EnterpriseServer.Base;
using TalleRex.Base.BaseProxy.Base;


using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.RDS;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
	public partial class esPasswords : ServiceProxy
	{
		#region Methods
		/// <summary>
		/// Blocking form of GetPasswordsPagedAsync, which sends the same request. RunSync makes the
		/// calling thread wait until the POST finishes, so this call holds that thread for the full
		/// network round trip.
		/// </summary>
		public PasswordsPaged GetPasswordsPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, TaggedItem[] tags, bool showDeleted, bool fillUserAccess = false)
		{
           // The anonymous object takes its property names from the parameter names, so renaming a
           // parameter renames the property handed to SendPostRequestAsync. The two bodies of a
           // sync/async pair have to be kept identical. Every field is included, even
           // fillUserAccess when it is left at its false default.
           var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<PasswordsPaged, object>(
                EnviromentHelper.GetUri("esPasswords/GetPasswordsPaged"),
                new
                {
                    userId,
                    filterColumn,
                    filterValue,
                    sortColumn,
                    startRow,
                    maximumRows,
                    tags,
                    showDeleted,
                    fillUserAccess
                }));
            // A failed call never hands back partial data: the exception built by GetException is
            // thrown, and result.Data is read only once IsSuccess is true.
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

		/// <summary>
		/// The client does no filtering, sorting or paging of its own, and filterColumn,
		/// sortColumn, startRow and maximumRows are forwarded unchanged. For example, startRow 20
		/// with maximumRows 10 arrives as exactly those two numbers. Null strings, a null tags
		/// array or a negative row count are neither replaced nor rejected here.
		/// </summary>
		public async Task<PasswordsPaged> GetPasswordsPagedAsync(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, TaggedItem[] tags, bool showDeleted, bool fillUserAccess = false)
		{
            var result = await SendPostRequestAsync<PasswordsPaged, object>(
                 EnviromentHelper.GetUri("esPasswords/GetPasswordsPaged"),
                new
                {
                    userId,
                    filterColumn,
                    filterValue,
                    sortColumn,
                    startRow,
                    maximumRows,
                    tags,
                    showDeleted,
                    fillUserAccess
                });
            // Same failure rule as the blocking version, so callers handle errors the same way
            // with either form.
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

		/// <summary>
		/// Unlike the calls that take several arguments, the single userId is posted as the request
		/// object itself rather than inside an anonymous object. A userId of 42 goes out as the
		/// bare int 42, with no property name around it.
		/// </summary>
		public int GetActivePasswordsCountByUserId(int userId)
		{
		 var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri("esPasswords/GetActivePasswordsCountByUserId"),
                userId));
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

		/// <summary>
		/// A failure comes out as the exception from the awaited task, never as a zero count.
		/// </summary>
		public async Task<int> GetActivePasswordsCountByUserIdAsync(int userId)
		{
           var result = await SendPostRequestAsync<int, object>(
                 EnviromentHelper.GetUri("esPasswords/GetActivePasswordsCountByUserId"),
                userId);
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

		/// <summary>
		/// Posts userId bare, like the count query. A false result can come only from a successful
		/// response, because any failure throws before Data is read.
		/// </summary>
		public bool IsSendPasswordsRequiresAuthorizationEnforced(int userId)
		{
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
                 EnviromentHelper.GetUri("esPasswords/IsSendPasswordsRequiresAuthorizationEnforced"),
                userId));
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

		/// <summary>
		/// Awaitable form of the flag query, with the same bare-int body.
		/// </summary>
		public async Task<bool> IsSendPasswordsRequiresAuthorizationEnforcedAsync(int userId)
		{
           var result = await SendPostRequestAsync<bool, object>(
                 EnviromentHelper.GetUri("esPasswords/IsSendPasswordsRequiresAuthorizationEnforced"),
                userId);
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

		/// <summary>
		/// Variant of the paged query that selects passwords linked to another item instead of
		/// taking a tags array. tagType, tagTypeId, linkedItemId and linkedItemType are plain ints
		/// here, so a caller holding TagType or LinkedItemType enum values must cast them
		/// explicitly.
		/// </summary>
		public PasswordsPaged GetRelatedPasswordsByTagsPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int tagType, int tagTypeId, int linkedItemId, int linkedItemType, bool showDeleted, bool fillUserAccess = false)
		{
            // Twelve properties are sent, and their set and spelling must match the async version
            // below so both forms reach the endpoint with the same body.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<PasswordsPaged, object>(
                 EnviromentHelper.GetUri("esPasswords/GetRelatedPasswordsByTagsPaged"),
                new
                {
                    userId,
                    filterColumn,
                    filterValue,
                    sortColumn,
                    startRow,
                    maximumRows,
                    tagType,
                    tagTypeId,
                    linkedItemId,
                    linkedItemType,
                    showDeleted,
                    fillUserAccess
                }));
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

		public async Task<PasswordsPaged> GetRelatedPasswordsByTagsPagedAsync(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int tagType, int tagTypeId, int linkedItemId, int linkedItemType, bool showDeleted, bool fillUserAccess = false)
		{

            // Same twelve properties as the blocking form. A change to one of the two bodies has
            // to be made to the other as well.
            var result = await SendPostRequestAsync<PasswordsPaged, object>(
                  EnviromentHelper.GetUri("esPasswords/GetRelatedPasswordsByTagsPaged"),
                new
                {
                    userId,
                    filterColumn,
                    filterValue,
                    sortColumn,
                    startRow,
                    maximumRows,
                    tagType,
                    tagTypeId,
                    linkedItemId,
                    linkedItemType,
                    showDeleted,
                    fillUserAccess
                });
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

		/// <summary>
		/// Creates a password record and returns the int from a successful response. The creation
		/// and update timestamps and the createdBy and updatedBy ids come from the caller and are
		/// not filled in here. The secret itself travels in value exactly as passed.
		/// </summary>
		public int AddPassword(string description, bool isPrivate, int userId, TagItemModel[] tagTypes, LinkedItemType linkedItemType, DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy, string value, bool notifyOnAccess)
		{
            // linkedItemType is typed as the LinkedItemType enum here, unlike the int parameter of
            // the same name in GetRelatedPasswordsByTagsPaged. The tag list goes out under the
            // property name tagTypes.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
                 EnviromentHelper.GetUri("esPasswords/AddPassword"),
                new
                {
                    description,
                    isPrivate,
                    userId,
                    tagTypes,
                    linkedItemType,
                    createdDate,
                    updatedDate,
                    createdBy,
                    updatedBy,
                    value,
                    notifyOnAccess
                }));
            // When IsSuccess is false, no record number comes back; callers get the exception
            // instead of a sentinel such as zero.
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

		public async Task<int> AddPasswordAsync(string description, bool isPrivate, int userId, TagItemModel[] tagTypes, LinkedItemType linkedItemType, DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy, string value, bool notifyOnAccess)
		{
           // The async body carries the same eleven properties in the same order as the blocking
           // one.
           var result = await SendPostRequestAsync<int, object>(
                 EnviromentHelper.GetUri("esPasswords/AddPassword"),
                new
                {
                    description,
                    isPrivate,
                    userId,
                    tagTypes,
                    linkedItemType,
                    createdDate,
                    updatedDate,
                    createdBy,
                    updatedBy,
                    value,
                    notifyOnAccess
                });
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Operations that return nothing use the non-generic SendPostRequestAsync. Its result is
        /// still checked, so a failed delete throws rather than passing silently. The id is posted
        /// bare, as in the other single-id calls.
        /// </summary>
        public void DeletePassword(int id)
		{
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                 EnviromentHelper.GetUri("esPasswords/DeletePassword"),
                 id));
            if (!result.IsSuccess)
                throw result.GetException();
        }

		/// <summary>
		/// Awaitable delete; the task faults with the GetException result when the call fails.
		/// </summary>
		public async Task DeletePasswordAsync(int id)
		{
            var result = await SendPostRequestAsync(
                 EnviromentHelper.GetUri("esPasswords/DeletePassword"),
                 id);
            if (!result.IsSuccess)
                throw result.GetException();
        }

		/// <summary>
		/// Takes an accountId rather than a password or user id, posts it bare, and returns the
		/// server's yes/no answer from a successful response.
		/// </summary>
		public bool IsOrganizationUserPasswordsExists(int accountId)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
                 EnviromentHelper.GetUri("esPasswords/IsOrganizationUserPasswordsExists"),
                accountId));
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

		/// <summary>
		/// Async form; the same bare accountId body goes to the same endpoint.
		/// </summary>
		public async Task<bool> IsOrganizationUserPasswordsExistsAsync(int accountId)
		{
           var result = await SendPostRequestAsync<bool, object>(
                 EnviromentHelper.GetUri("esPasswords/IsOrganizationUserPasswordsExists"),
                accountId);
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// DisablePassword and EnablePassword post the same bare-id body to two different
        /// endpoints; the path string is the only difference between them.
        /// </summary>
        public void DisablePassword(int id)
		{
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                 EnviromentHelper.GetUri("esPasswords/DisablePassword"),
                 id));
            if (!result.IsSuccess)
                throw result.GetException();
        }

		/// <summary>
		/// Async disable; like the blocking form, it returns nothing on success and throws on
		/// failure.
		/// </summary>
		public async Task DisablePasswordAsync(int id)
		{
            var result = await SendPostRequestAsync(
                 EnviromentHelper.GetUri("esPasswords/DisablePassword"),
                 id);
            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// Removes the link between one password and one item. Here itemTagType and itemLinkedType
        /// are enum parameters, unlike the int pair in GetRelatedPasswordsByTagsPaged. The endpoint
        /// receives exactly four property names: passwordId, linkedItemId, itemTagType and
        /// itemLinkedType.
        /// </summary>
        public void UnlinkPasswordFromItem(int passwordId, int linkedItemId, TagType itemTagType, LinkedItemType itemLinkedType)
		{
              var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                 EnviromentHelper.GetUri("esPasswords/UnlinkPasswordFromItem"),
                 new
                 {
                     passwordId,
                     linkedItemId,
                     itemTagType,
                     itemLinkedType
                 }));
            if (!result.IsSuccess)
                throw result.GetException();
        }

		public async Task UnlinkPasswordFromItemAsync(int passwordId, int linkedItemId, TagType itemTagType, LinkedItemType itemLinkedType)
		{
            // The async body must keep the same four property names as the blocking one.
            var result = await SendPostRequestAsync(
                 EnviromentHelper.GetUri("esPasswords/UnlinkPasswordFromItem"),
                 new
                 {
                     passwordId,
                     linkedItemId,
                     itemTagType,
                     itemLinkedType
                 });
            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// Counterpart of DisablePassword through its own endpoint, with the same bare-id body.
        /// </summary>
        public void EnablePassword(int id)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                 EnviromentHelper.GetUri("esPasswords/EnablePassword"),
                 id));
            if (!result.IsSuccess)
                throw result.GetException();
        }

		/// <summary>
		/// Awaitable enable; success yields a completed task with no value.
		/// </summary>
		public async Task EnablePasswordAsync(int id)
		{
            var result = await SendPostRequestAsync(
                 EnviromentHelper.GetUri("esPasswords/EnablePassword"),
                 id);
            if (!result.IsSuccess)
                throw result.GetException();
        }

		/// <summary>
		/// Returns the Password object built from the response for one id. Any response whose
		/// IsSuccess is false throws before result.Data is read.
		/// </summary>
		public Password GetPasswordById(int id)
		{
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<Password, object>(
                 EnviromentHelper.GetUri("esPasswords/GetPasswordById"),
                 id));
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

		public async Task<Password> GetPasswordByIdAsync(int id)
		{
            var result = await SendPostRequestAsync<Password, object>(
                 EnviromentHelper.GetUri("esPasswords/GetPasswordById"),
                 id);
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

		/// <summary>
		/// Returns the history entries for the password id as an array, passed through from the
		/// response with no sorting or filtering by the client.
		/// </summary>
		public PasswordHistory[] GetPasswordsHistory(int id)
		{
             var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<PasswordHistory[], object>(
                 EnviromentHelper.GetUri("esPasswords/GetPasswordsHistory"),
                 id));
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

		public async Task<PasswordHistory[]> GetPasswordsHistoryAsync(int id)
		{
            var result = await SendPostRequestAsync<PasswordHistory[], object>(
                 EnviromentHelper.GetUri("esPasswords/GetPasswordsHistory"),
                 id);
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

		/// <summary>
		/// Unlike the other paged calls, paging and filtering travel in a single DataQueryOptions
		/// object sent alongside passwordId, and the rows come back wrapped in PagedData of
		/// PasswordShareHistory.
		/// </summary>
		public PagedData<PasswordShareHistory> GetPasswordShareHistory(int passwordId, DataQueryOptions queryOptions)
		{
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<PagedData<PasswordShareHistory>, object>(
                 EnviromentHelper.GetUri("esPasswords/GetPasswordShareHistory"),
                new
                {
                    passwordId,
                    queryOptions
                }));
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

		public async Task<PagedData<PasswordShareHistory>> GetPasswordShareHistoryAsync(int passwordId, DataQueryOptions queryOptions)
		{

            // Same two-property body as the blocking form, awaited instead of run synchronously.
            var result = await SendPostRequestAsync<PagedData<PasswordShareHistory>, object>(
                 EnviromentHelper.GetUri("esPasswords/GetPasswordShareHistory"),
                new
                {
                    passwordId,
                    queryOptions
                });
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

		/// <summary>
		/// Stores a new value for the password's MFA secret key; value is not validated or
		/// transformed here before it is posted.
		/// </summary>
		public void UpdateMfaSecretKey(int passwordId, string value)
		{
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                 EnviromentHelper.GetUri("esPasswords/UpdateMfaSecretKey"),
                new
                {
                    passwordId,
                    value
                }));
            if (!result.IsSuccess)
                throw result.GetException();
        }

		/// <summary>
		/// Awaitable form of the MFA key update, with the same passwordId and value properties.
		/// </summary>
		public async Task UpdateMfaSecretKeyAsync(int passwordId, string value)
		{
            var result = await SendPostRequestAsync(
                 EnviromentHelper.GetUri("esPasswords/UpdateMfaSecretKey"),
                new
                {
                    passwordId,
                    value
                });
            if (!result.IsSuccess)
                throw result.GetException();
        }
  
		/// <summary>
		/// Updates an existing password and its tag selection in one request. Unlike AddPassword
		/// there is no updatedDate parameter, so the client sends no timestamp for the update, only
		/// the updatedBy id.
		/// </summary>
		public void UpdatePasswordWithTags(int passwordId, string description, bool isPrivate, TagItemModel[] selectedTags, int updatedBy, string value, bool notifyOnAccess)
		{
            // The tag list is sent under the name selectedTags here but tagTypes in AddPassword,
            // because the property names follow the parameter names; each endpoint receives its
            // own spelling.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esPasswords/UpdatePasswordWithTags"),
                new
                {
                    passwordId,
                    description,
                    isPrivate,
                    selectedTags,
                    updatedBy,
                    value,
                    notifyOnAccess
                }));
            if (!result.IsSuccess)
                throw result.GetException();
        }

		public async Task UpdatePasswordWithTagsAsync(int passwordId, string description, bool isPrivate, TagItemModel[] selectedTags, int updatedBy, string value, bool notifyOnAccess)
		{
            var result = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esPasswords/UpdatePasswordWithTags"),
                new
                {
                    passwordId,
                    description,
                    isPrivate,
                    selectedTags,
                    updatedBy,
                    value,
                    notifyOnAccess
                });
            if (!result.IsSuccess)
                throw result.GetException();
        }

		/// <summary>
		/// Log query for a single password. It takes the same filter, sort and paging fields as
		/// GetPasswordsPaged but is keyed by passwordId, has no tags, deletion or access flags, and
		/// returns PasswordsLogPaged.
		/// </summary>
		public PasswordsLogPaged GetPasswordsLogPaged(int passwordId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<PasswordsLogPaged, object>(
                 EnviromentHelper.GetUri("esPasswords/GetPasswordsLogPaged"),
                new
                {
                    passwordId,
                    filterColumn,
                    filterValue,
                    sortColumn,
                    startRow,
                    maximumRows
                }));
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

		public async Task<PasswordsLogPaged> GetPasswordsLogPagedAsync(int passwordId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
            // Six properties, matching the blocking form exactly.
            var result = await SendPostRequestAsync<PasswordsLogPaged, object>(
                 EnviromentHelper.GetUri("esPasswords/GetPasswordsLogPaged"),
                new
                {
                    passwordId,
                    filterColumn,
                    filterValue,
                    sortColumn,
                    startRow,
                    maximumRows
                });
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

		#endregion

	    /// <summary>
	    /// Fetches the stored secret string for a password. This method lies outside the Methods
	    /// region, which only affects editor folding and not behavior. passwordRequestType is sent
	    /// next to the id, as in the MFA-key, MFA-existence and GetTotPassword calls below.
	    /// </summary>
	    public string GetPasswordValueById(int id, PasswordRequestType passwordRequestType)
	    {
           var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
                 EnviromentHelper.GetUri("esPasswords/GetPasswordValueById"),
                new
                {
                    id,
                    passwordRequestType
                }));
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

	    /// <summary>
	    /// Async form; the secret string comes back as result.Data only when IsSuccess is true.
	    /// </summary>
	    public async Task<string> GetPasswordValueByIdAsync(int id, PasswordRequestType passwordRequestType)
	    {
           var result = await SendPostRequestAsync<string, object>(
                 EnviromentHelper.GetUri("esPasswords/GetPasswordValueById"),
                new
                {
                    id,
                    passwordRequestType
                });
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

	    /// <summary>
	    /// Returns the MFA secret for the password id as a string. It uses the same id and
	    /// passwordRequestType body as GetPasswordValueById but a separate endpoint.
	    /// </summary>
	    public string GetMfaSecretKeyByPasswordId(int id, PasswordRequestType passwordRequestType)
	    {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
                 EnviromentHelper.GetUri("esPasswords/GetMfaSecretKeyByPasswordId"),
                new
                {
                    id,
                    passwordRequestType
                }));
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

	    /// <summary>
	    /// Awaitable form of the MFA key read, with an identical body.
	    /// </summary>
	    public async Task<string> GetMfaSecretKeyByPasswordIdAsync(int id, PasswordRequestType passwordRequestType)
	    {
           var result = await SendPostRequestAsync<string, object>(
                 EnviromentHelper.GetUri("esPasswords/GetMfaSecretKeyByPasswordId"),
                new
                {
                    id,
                    passwordRequestType
                });
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

	    /// <summary>
	    /// Answers whether an MFA secret is stored for the id without returning the secret itself;
	    /// the body matches GetMfaSecretKeyByPasswordId.
	    /// </summary>
	    public bool IsMfaSecretKeyExistsByPasswordId(int id, PasswordRequestType passwordRequestType)
	    {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
                 EnviromentHelper.GetUri("esPasswords/IsMfaSecretKeyExistsByPasswordId"),
                new
                {
                    id,
                    passwordRequestType
                }));
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

	    /// <summary>
	    /// Async existence check; a false from a successful response and a thrown exception from a
	    /// failed one are the two distinct outcomes.
	    /// </summary>
	    public async Task<bool> IsMfaSecretKeyExistsByPasswordIdAsync(int id, PasswordRequestType passwordRequestType)
        {
            var result = await SendPostRequestAsync<bool, object>(
                 EnviromentHelper.GetUri("esPasswords/IsMfaSecretKeyExistsByPasswordId"),
                new
                {
                    id,
                    passwordRequestType
                });
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Returns an AuthOtpCode for the password. Its body names the identifier passwordId,
        /// whereas the three preceding calls send the same kind of identifier as id, so the two
        /// spellings must not be swapped.
        /// </summary>
        public AuthOtpCode GetTotPassword(int passwordId, PasswordRequestType passwordRequestType)
	    {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<AuthOtpCode, object>(
                EnviromentHelper.GetUri("esPasswords/GetTotPassword"),
                new
                {
                    passwordId,
                    passwordRequestType
                }));
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// The async body keeps the passwordId spelling used by the blocking form.
        /// </summary>
        public async Task<AuthOtpCode> GetTotPasswordAsync(int passwordId, PasswordRequestType passwordRequestType)
        {
            var result = await SendPostRequestAsync<AuthOtpCode, object>(
                EnviromentHelper.GetUri("esPasswords/GetTotPassword"),
                new
                {
                    passwordId,
                    passwordRequestType
                });
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Reads the secret for one version of a password. version is a string passed through
        /// untouched, and unlike GetPasswordValueById no passwordRequestType is sent.
        /// </summary>
        public string GetPasswordValueByIdVersion(int id, string version)
	    {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
                 EnviromentHelper.GetUri("esPasswords/GetPasswordValueByIdVersion"),
                new
                {
                    id,
                    version
                }));
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

	    /// <summary>
	    /// Awaitable version read with the same id and version properties.
	    /// </summary>
	    public async Task<string> GetPasswordValueByIdVersionAsync(int id, string version)
	    {
            var result = await SendPostRequestAsync<string, object>(
                 EnviromentHelper.GetUri("esPasswords/GetPasswordValueByIdVersion"),
                new
                {
                    id,
                    version
                });
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

	    /// <summary>
	    /// Sends a whole array of ids with one required flag in a single request, so callers
	    /// needing different values for different ids must make separate calls. A null or empty ids
	    /// array is forwarded as is.
	    /// </summary>
	    public void SetRequiresAuthorization(int[] ids, bool required)
	    {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                 EnviromentHelper.GetUri("esPasswords/SetRequiresAuthorization"),
                new
                {
                    ids,
                    required
                }));
            if (!result.IsSuccess)
                throw result.GetException();
        }

	    /// <summary>
	    /// Async batch update; the array and flag go out in one body, just as in the blocking form.
	    /// </summary>
	    public async Task SetRequiresAuthorizationAsync(int[] ids, bool required)
	    {
            var result = await SendPostRequestAsync(
                 EnviromentHelper.GetUri("esPasswords/SetRequiresAuthorization"),
                new
                {
                    ids,
                    required
                });
            if (!result.IsSuccess)
                throw result.GetException();
        }
      
	    /// <summary>
	    /// Looks up a password id from three ints sent together: itemId, accountId and customerId.
	    /// The int from a successful response is returned directly, with no check here for a
	    /// missing match.
	    /// </summary>
	    public int GetPasswordId(int itemId, int accountId, int customerId)
	    {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
                 EnviromentHelper.GetUri("esPasswords/GetPasswordId"),
                new
                {
                    itemId,
                    accountId,
                    customerId
                }));
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

	    public async Task<int> GetPasswordIdAsync(int itemId, int accountId, int customerId)
	    {

            // Same three-property body, awaited.
            var result = await SendPostRequestAsync<int, object>(
                 EnviromentHelper.GetUri("esPasswords/GetPasswordId"),
                new
                {
                    itemId,
                    accountId,
                    customerId
                });
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Stores a password under a name for a package. Unlike AddPassword, only packageId, name
        /// and password are sent, with no description, tags or audit ids.
        /// </summary>
        public void SavePasswordByName(int packageId, string name, string password)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esPasswords/SavePasswordByName"),
                new
                {
                    packageId,
                    name,
                    password
                }));
            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// Awaitable form of the save, returning nothing on success.
        /// </summary>
        public async Task SavePasswordByNameAsync(int packageId, string name, string password)
        {
            var result = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esPasswords/SavePasswordByName"),
                new
                {
                    packageId,
                    name,
                    password
                });
            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// A call with no arguments still posts a body, an empty anonymous object, which keeps the
        /// request on the same generic SendPostRequestAsync path as the other calls.
        /// </summary>
        public bool KeyVaultAvailable()
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
                 EnviromentHelper.GetUri("esPasswords/KeyVaultAvailable"),
                new { }));
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async availability check; a failed request throws rather than reporting false.
        /// </summary>
        public async Task<bool> KeyVaultAvailableAsync()
        {
            var result = await SendPostRequestAsync<bool, object>(
                 EnviromentHelper.GetUri("esPasswords/KeyVaultAvailable"),
                new { });
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Asks the server to produce a password for a device and returns the resulting string. The
        /// Guid deviceId is sent with a description and a privacy flag, and nothing is generated on
        /// the client.
        /// </summary>
        public string GenerateDevicePassword(Guid deviceId, string description, bool isPrivate)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
                 EnviromentHelper.GetUri("esPasswords/GenerateDevicePassword"),
                new
                {
                    deviceId,
                    description,
                    isPrivate
                }));
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async generation; the new string is available only after a successful response.
        /// </summary>
        public async Task<string> GenerateDevicePasswordAsync(Guid deviceId, string description, bool isPrivate)
        {
            var result = await SendPostRequestAsync<string, object>(
                 EnviromentHelper.GetUri("esPasswords/GenerateDevicePassword"),
                new
                {
                    deviceId,
                    description,
                    isPrivate
                });
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Sends deviceId and description, the same identifying pair GenerateDevicePassword takes
        /// but without the privacy flag.
        /// </summary>
        public void RemoveDevicePassword(Guid deviceId, string description)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                 EnviromentHelper.GetUri("esPasswords/RemoveDevicePassword"),
                new
                {
                    deviceId,
                    description
                }));
            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// Awaitable removal with the same two properties.
        /// </summary>
        public async Task RemoveDevicePasswordAsync(Guid deviceId, string description)
        {
            var result = await SendPostRequestAsync(
                 EnviromentHelper.GetUri("esPasswords/RemoveDevicePassword"),
                new
                {
                    deviceId,
                    description
                });
            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// Sends all BitLockerRecoveryKeyInfo entries in keys for one device in a single request.
        /// The device is named deviceGuid here rather than deviceId as in the device-password
        /// calls, and that is the spelling the endpoint receives.
        /// </summary>
        public void SaveBitLockerRecoveryKeys(Guid deviceGuid, BitLockerRecoveryKeyInfo[] keys)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                 EnviromentHelper.GetUri("esPasswords/SaveBitLockerRecoveryKeys"),
                new
                {
                    deviceGuid,
                    keys
                }));
            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// Async save of the recovery keys, with an identical two-property body.
        /// </summary>
        public async Task SaveBitLockerRecoveryKeysAsync(Guid deviceGuid, BitLockerRecoveryKeyInfo[] keys)
        {
            var result = await SendPostRequestAsync(
                 EnviromentHelper.GetUri("esPasswords/SaveBitLockerRecoveryKeys"),
                new
                {
                    deviceGuid,
                    keys
                });
            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// Checks whether a recovery key is saved for one drive of a device. driveLetter is sent as
        /// a string without any normalization, and checkVault is forwarded as a plain flag.
        /// </summary>
        public bool IsBitLockerKeySaved(Guid deviceGuid, string driveLetter, bool checkVault)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
                 EnviromentHelper.GetUri("esPasswords/IsBitLockerKeySaved"),
                new
                {
                    deviceGuid,
                    driveLetter,
                    checkVault
                }));
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Awaitable form of the key check, with the same three properties.
        /// </summary>
        public async Task<bool> IsBitLockerKeySavedAsync(Guid deviceGuid, string driveLetter, bool checkVault)
        {
            var result = await SendPostRequestAsync<bool, object>(
                 EnviromentHelper.GetUri("esPasswords/IsBitLockerKeySaved"),
                new
                {
                    deviceGuid,
                    driveLetter,
                    checkVault
                });
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Parameterless like KeyVaultAvailable: it posts an empty object and returns the
        /// PasswordManagerButton from a successful response.
        /// </summary>
        public PasswordManagerButton GetPasswordManagementButton()
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<PasswordManagerButton, object>(
                 EnviromentHelper.GetUri("esPasswords/GetPasswordManagementButton"),
                new { }));
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async form; a failed response faults the task instead of yielding a null button.
        /// </summary>
        public async Task<PasswordManagerButton> GetPasswordManagementButtonAsync()
        {
            var result = await SendPostRequestAsync<PasswordManagerButton, object>(
                 EnviromentHelper.GetUri("esPasswords/GetPasswordManagementButton"),
                new { });
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }
    }
}
