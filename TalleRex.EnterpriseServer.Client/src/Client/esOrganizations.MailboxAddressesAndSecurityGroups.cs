/*
 * Client-side calls for mailbox e-mail addresses, security groups and login checks. Each one sends
 * its arguments as the body of a POST request to an esOrganizations path built by
 * EnviromentHelper.GetUri. Most operations come in a blocking form, which wraps the request in
 * AsyncHelpers.RunSync, and an awaitable Async form. Both forms of a pair post to the same path
 * with the same body, so a change to one must be made in the other too. Every method tests the
 * result's IsSuccess flag, throws whatever GetException supplies when it is false, and otherwise
 * returns Data unchanged. No fields are declared here, and the calls need no particular order.
 */
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esOrganizations : ServiceProxy
    {
        /// <summary>
        /// Unlike most calls here, the user principal name is posted bare and is not wrapped in an
        /// anonymous object, so the request body is built from the string itself rather than from
        /// an object with a named property.
        /// </summary>
        public async Task<OrganizationUser> GetAccountByUserPrincipalNameAsync(string userPrincipalName)
        {
            var result = await SendPostRequestAsync<OrganizationUser, object>(EnviromentHelper.GetUri("esOrganizations/GetAccountByUserPrincipalName"), userPrincipalName);
            // A failed request never reaches the return, because the exception from GetException
            // is thrown instead; callers learn of failure by catching exceptions, not by testing
            // the returned object.
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public ExchangeEmailAddress[] GetMailboxEmailAddresses(int itemId, int accountId)
        {
            // The anonymous object takes its property names from the parameter names, so renaming
            // itemId or accountId changes the body this request sends. RunSync lets this non-async
            // signature hand back the finished result.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeEmailAddress[], object>(EnviromentHelper.GetUri("esOrganizations/GetMailboxEmailAddresses"), new { itemId, accountId }));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public async Task<ExchangeEmailAddress[]> GetMailboxEmailAddressesAsync(int itemId, int accountId)
        {
            // Same path and body as the blocking form above; the awaiting caller gets the same
            // exception on failure, raised when the task is awaited.
            var result = await SendPostRequestAsync<ExchangeEmailAddress[], object>(EnviromentHelper.GetUri("esOrganizations/GetMailboxEmailAddresses"), new { itemId, accountId });

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public int AddMailboxEmailAddress(int itemId, int accountId, string emailAddress)
        {
            // The request sends the item id, the account id and one address in a single body.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/AddMailboxEmailAddress"), new { itemId, accountId, emailAddress }));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            // The int is returned as the server gave it; this client gives it no meaning and does
            // not check its value, so any status test on it belongs to the caller.
            return result.Data;
        }

        public async Task<int> AddMailboxEmailAddressAsync(int itemId, int accountId, string emailAddress)
        {
            var result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/AddMailboxEmailAddress"), new { itemId, accountId, emailAddress });

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public int SetMailboxPrimaryEmailAddress(int itemId, int accountId, string emailAddress)
        {
            // The body has the same three fields as AddMailboxEmailAddress, so only the path
            // string tells the two operations apart; when copying one method to write another,
            // that string must be changed too.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SetMailboxPrimaryEmailAddress"), new { itemId, accountId, emailAddress }));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public async Task<int> SetMailboxPrimaryEmailAddressAsync(int itemId, int accountId, string emailAddress)
        {
            var result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SetMailboxPrimaryEmailAddress"), new { itemId, accountId, emailAddress });

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public int DeleteMailboxEmailAddresses(int itemId, int accountId, string[] emailAddresses)
        {
            // The whole emailAddresses array goes in one request, so several addresses are removed
            // in a single round trip. A null or empty array is sent as given, since nothing here
            // checks it.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/DeleteMailboxEmailAddresses"), new { itemId, accountId, emailAddresses }));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public async Task<int> DeleteMailboxEmailAddressesAsync(int itemId, int accountId, string[] emailAddresses)
        {
            var result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/DeleteMailboxEmailAddresses"), new { itemId, accountId, emailAddresses });

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public int CreateSecurityGroup(int itemId, string displayName)
        {
            // Only the item id and the display name are posted. The int comes straight from Data,
            // and this client does not distinguish a new id from a status code.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/CreateSecurityGroup"), new { itemId, displayName }));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public async Task<int> CreateSecurityGroupAsync(int itemId, string displayName)
        {
            var result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/CreateSecurityGroup"), new { itemId, displayName });

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public OrganizationSecurityGroup GetSecurityGroupGeneralSettings(int itemId, int accountId)
        {
            // The returned OrganizationSecurityGroup is whatever the request layer produced from
            // the response; this method adds no checks of its own.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationSecurityGroup, object>(EnviromentHelper.GetUri("esOrganizations/GetSecurityGroupGeneralSettings"), new { itemId, accountId }));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public async Task<OrganizationSecurityGroup> GetSecurityGroupGeneralSettingsAsync(int itemId, int accountId)
        {
            var result = await SendPostRequestAsync<OrganizationSecurityGroup, object>(EnviromentHelper.GetUri("esOrganizations/GetSecurityGroupGeneralSettings"), new { itemId, accountId });

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public int DeleteSecurityGroup(int itemId, int accountId)
        {
            // The group is identified only by item id and account id; a success result returns the
            // server's int untouched.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/DeleteSecurityGroup"), new { itemId, accountId }));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public async Task<int> DeleteSecurityGroupAsync(int itemId, int accountId)
        {
            var result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/DeleteSecurityGroup"), new { itemId, accountId });

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public int SetSecurityGroupGeneralSettings(int itemId, int accountId, string displayName, string[] memberAccounts, string notes, int organizationLocationId)
        {
            // memberAccounts travels as one array alongside the other settings, so the name,
            // members, notes and location all go out in a single request. No field is checked or
            // left out here, so every value passed is sent.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SetSecurityGroupGeneralSettings"), new { itemId, accountId, displayName, memberAccounts, notes, organizationLocationId }));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public async Task<int> SetSecurityGroupGeneralSettingsAsync(int itemId, int accountId, string displayName, string[] memberAccounts, string notes, int organizationLocationId)
        {
            var result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SetSecurityGroupGeneralSettings"), new { itemId, accountId, displayName, memberAccounts, notes, organizationLocationId });

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <summary>
        /// Filtering, sorting and paging values are passed through untouched. Null filter strings,
        /// or startRow and maximumRows values of any size, reach the endpoint exactly as the caller
        /// supplied them.
        /// </summary>
        public Providers.Base.HostedSolution.ExchangeAccountsPaged GetOrganizationSecurityGroupsPaged(int itemId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows, int organizationLocationId)
        {
            // The body gathers all seven arguments under their parameter names. The paged result
            // is returned without any client-side trimming or re-sorting.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.HostedSolution.ExchangeAccountsPaged, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationSecurityGroupsPaged"), new { itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, organizationLocationId }));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public async Task<Providers.Base.HostedSolution.ExchangeAccountsPaged> GetOrganizationSecurityGroupsPagedAsync(int itemId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows, int organizationLocationId)
        {
            var result = await SendPostRequestAsync<Providers.Base.HostedSolution.ExchangeAccountsPaged, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationSecurityGroupsPaged"), new { itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, organizationLocationId });

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public int AddObjectToSecurityGroup(int itemId, int accountId, string groupName)
        {
            // The account is identified by id and the group by name. A group name that does not
            // exist is not caught here; it only surfaces if the server reports failure.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/AddObjectToSecurityGroup"), new { itemId, accountId, groupName }));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public async Task<int> AddObjectToSecurityGroupAsync(int itemId, int accountId, string groupName)
        {
            var result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/AddObjectToSecurityGroup"), new { itemId, accountId, groupName });

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public int DeleteObjectFromSecurityGroup(int itemId, int accountId, string groupName)
        {
            // The body has the same shape as AddObjectToSecurityGroup; only the path selects
            // removal rather than addition.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/DeleteObjectFromSecurityGroup"), new { itemId, accountId, groupName }));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public async Task<int> DeleteObjectFromSecurityGroupAsync(int itemId, int accountId, string groupName)
        {
            var result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/DeleteObjectFromSecurityGroup"), new { itemId, accountId, groupName });

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public Providers.Base.HostedSolution.ExchangeAccount[] GetSecurityGroupsByMember(int itemId, int accountId)
        {
            // The account's groups come back as an ExchangeAccount array taken straight from Data;
            // an empty array is passed on as is.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.HostedSolution.ExchangeAccount[], object>(EnviromentHelper.GetUri("esOrganizations/GetSecurityGroupsByMember"), new { itemId, accountId }));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public async Task<Providers.Base.HostedSolution.ExchangeAccount[]> GetSecurityGroupsByMemberAsync(int itemId, int accountId)
        {
            var result = await SendPostRequestAsync<Providers.Base.HostedSolution.ExchangeAccount[], object>(EnviromentHelper.GetUri("esOrganizations/GetSecurityGroupsByMember"), new { itemId, accountId });

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public Providers.Base.HostedSolution.ExchangeAccount[] GetSecurityGroupsByMemberFast(int itemId, int accountId)
        {
            // The body is identical to GetSecurityGroupsByMember and only the path differs, so
            // callers can switch between the two without changing arguments.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.HostedSolution.ExchangeAccount[], object>(EnviromentHelper.GetUri("esOrganizations/GetSecurityGroupsByMemberFast"), new { itemId, accountId }));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public async Task<Providers.Base.HostedSolution.ExchangeAccount[]> GetSecurityGroupsByMemberFastAsync(int itemId, int accountId)
        {
            var result = await SendPostRequestAsync<Providers.Base.HostedSolution.ExchangeAccount[], object>(EnviromentHelper.GetUri("esOrganizations/GetSecurityGroupsByMemberFast"), new { itemId, accountId });

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public bool ValidateCredentialsUnsafe(string login, string password)
        {
            // Login and password go in the body as named properties. A false result means the
            // request succeeded and the server returned false; only a failed request throws, so
            // callers must test the returned bool.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/ValidateCredentialsUnsafe"), new { login, password }));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public async Task<bool> ValidateCredentialsUnsafeAsync(string login, string password)
        {
            var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/ValidateCredentialsUnsafe"), new { login, password });

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public bool GetTwoFactorRequiredByLogin(string login)
        {
            // The login is posted bare, like the user principal name above, so the body is built
            // from the string itself rather than from an object wrapping it.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/GetTwoFactorRequiredByLogin"), login));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public async Task<bool> GetTwoFactorRequiredByLoginAsync(string login)
        {
            var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/GetTwoFactorRequiredByLogin"), login);

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public bool GetTwoFactorRequired()
        {
            // The method takes no arguments, so it sends an empty anonymous object as the body to
            // keep the same POST call shape as the other methods.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/GetTwoFactorRequired"), new { }));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public async Task<bool> GetTwoFactorRequiredAsync()
        {
            var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/GetTwoFactorRequired"), new { });

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public bool IsExternalLoginMfaEnabled(int accountId)
        {
            // The int account id is posted bare, not wrapped, so the body is built from the number
            // alone with no property name.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/IsExternalLoginMfaEnabled"), accountId));
            
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public async Task<bool> IsExternalLoginMfaEnabledAsync(int accountId)
        {
            // This is the same request as the blocking form. Either form returns a bool that is
            // false whenever the server says so, without throwing.
            var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/IsExternalLoginMfaEnabled"), accountId);

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        public string GetTwoFactorRequiredDefault()
        {
            // The body is the same empty object as GetTwoFactorRequired, but the result is read as
            // a string rather than a bool, and that text is returned for the caller to interpret.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esOrganizations/GetTwoFactorRequiredDefault"), new { }));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }
    }
}
