/*
 * Exposes remote organization, user, group, location, domain, drive-map, password and ACL
 * operations as blocking methods, each sending one request and waiting for its answer through
 * AsyncHelpers.RunSync. The route comes from EnviromentHelper, and the send goes through the
 * request helpers inherited from ServiceProxy. Some routes are built from the arguments, some are
 * fixed and carry the arguments in an anonymous body object instead, and a few do both. Each
 * method checks IsSuccess, throws an Exception carrying response.Error on failure, and otherwise
 * returns response.Data, a conversion of it, or nothing. The class declares no fields, so no state
 * is shared between calls here.
 */
using System;
using System.Collections.Generic;
using TalleRex.Core.Common.Extensions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.ACL;
using TalleRex.Providers.Base.HostedSolution.Import;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Providers.HostedSolution;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
using OrganizationSecurityGroup = TalleRex.Providers.Base.HostedSolution.OrganizationSecurityGroup;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// Callers see only synchronous methods, so the calling thread is held for the whole round trip
    /// of each call, and a batch of calls costs one round trip per call unless a batch method is
    /// used.
    /// </summary>
    public class Organizations : ServiceProxy
    {
        /// <summary>
        /// The distinguished name is handed straight to the route builder, with no check here for
        /// null or empty, and the array of users with their change times is returned exactly as the
        /// server sends it.
        /// </summary>
        public OrganizationUserWhenChanged[] GetOrganizationUsersWhenChanged(string orgDistinguishedName)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<OrganizationUserWhenChanged[]>(EnviromentHelper.GetOrganizationUsersWhenChanged(orgDistinguishedName)));
            if (!response.IsSuccess)
            {
                // A failure becomes a plain System.Exception whose message is only the server's
                // error text, so callers cannot tell one kind of failure from another by exception
                // type; every method in this class reports failure this way.
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// The request is typed to return a string, not a bool, because the answer arrives as text;
        /// only the id goes in the route.
        /// </summary>
        public bool OrganizationExists(string organizationId)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.OrganizationExists(organizationId)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            
            // ToBool turns the server's text into the result, so what counts as true is decided by
            // that extension and not by this method.
            return response.Data.ToBool();
        }

        /// <summary>
        /// All login-name/organization pairs are posted in a single request body, which saves one
        /// round trip per user compared with calling GetOrganizationUserWithExtraData in a loop;
        /// the returned array is not matched to the input by index here.
        /// </summary>
        public OrganizationUser[] GetOrganizationUsersPasswordNeverExpires(UserWithOrganizationId[] loginNamesByOrganizations)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationUser[], UserWithOrganizationId[]>(EnviromentHelper.GetOrganizationUsersPasswordNeverExpires, loginNamesByOrganizations));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        public Organization CreateOrganization(string organizationId)
        {
            // The id travels twice, inside the route and as the raw string body, so the route
            // builder and the body must stay in step if either is changed.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Organization, string>(EnviromentHelper.OrgCreateOrganization(organizationId), organizationId));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        public void DeleteOrganization(string organizationId)
        {
            // Deletion is requested as a GET with the id only in the route; there is no data to
            // return, so success shows only as the absence of an exception.
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.DeleteOrganization(organizationId)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            
        }

        public OrganizationLocation CreateLocation(string organizationId, string locationId)
        {
            // The body is an anonymous object whose property names are taken from the parameter
            // names, so renaming organizationId or locationId here also renames the fields the
            // server receives; both ids also appear in the route.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationLocation, object>(EnviromentHelper.CreateLocation(organizationId, locationId), new { organizationId, locationId }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        public OrganizationLocation GetLocationSettings(string organizationId, string locationId)
        {
            // Both ids are only in the route; the location settings come back as an
            // OrganizationLocation.
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<OrganizationLocation>(EnviromentHelper.GetLocationSettings(organizationId, locationId)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        public void SetLocationSettings(string organizationId, OrganizationLocation location)
        {
            // The route is fixed and the whole OrganizationLocation object goes in the body beside
            // the id, so the server receives the complete settings object rather than just the
            // changed fields.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetLocationSettings, new { organizationId, location }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        public void DeleteLocation(string organizationId, string locationId)
        {
            // Uses a DELETE request with both ids in the route and no body.
            var response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.DeleteLocation(organizationId, locationId)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        public void MoveUserToLocation(string loginName, string organizationId, string locationId, string newName)
        {
            // The user, the target location and newName are posted together in one body, so the
            // move and the rename are a single request.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.MoveUserToLocation, new { loginName, organizationId, locationId, newName }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }


        public int CreateUser(string organizationId, string loginName, string displayName, string upn, string password, bool enabled)
        {
            // The password is sent in the POST body with the other fields and never placed in the
            // route.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.OrgCreateUser, new { organizationId, loginName, displayName, upn, password, enabled }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            // The new user's id arrives as a string and is turned into the returned int by ToInt.
            return response.Data.ToInt();
        }

        public void AddProxyAddresses(string organizationId, string accountName, string primaryEmail, string[] alternativeEmails)
        {
            // alternativeEmails is posted as the array given; this method does not check it for
            // null or empty before sending.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.AddProxyAddresses, new { organizationId, accountName, primaryEmail, alternativeEmails }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            
        }

        public void EnableUser(string loginName, string organizationId)
        {
            // EnableUser and DisableUser differ only in the route builder they call; both send a
            // GET with loginName and organizationId in the route and no body.
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.EnableUser(loginName, organizationId)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

        }

        public void DisableUser(string loginName, string organizationId)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.DisableUser(loginName, organizationId)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        public void DeleteUser(string loginName, string organizationId)
        {
            // Removal is a DELETE with both values in the route.
            var response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.OrgDeleteUser(loginName, organizationId)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        public OrganizationUser GetUserGeneralSettings(string loginName, string organizationId)
        {
            // Reads one user's settings; both values go only in the route.
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<OrganizationUser>(EnviromentHelper.GetUserGeneralSettings(loginName, organizationId)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;

        }

        public OrganizationUser[] GetUsersGeneralSettings(string[] loginNames, string organizationId)
        {
            // Batch form of GetUserGeneralSettings: every login name goes in one POST body instead
            // of one GET per user.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationUser[], object>(EnviromentHelper.GetUsersGeneralSettings, new { loginNames, organizationId }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            
            return response.Data;
        }

        public void SetUserPasswordNeverExpires(string organizationId, string accountName, bool passwordNeverExpires)
        {
            // One of the two PATCH calls in this class, the other being SetUserPrincipalName; the
            // route is fixed and the flag goes in the body.
            var response = AsyncHelpers.RunSync(() => SendPatchRequestAsync(EnviromentHelper.SetUserPasswordNeverExpires, new { organizationId, accountName, passwordNeverExpires }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        public int CreateSecurityGroup(string organizationId, string groupName)
        {
            // The names appear both in the route and in the body, and the new group's id arrives
            // as a string.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.CreateSecurityGroup(organizationId, groupName), new { organizationId, groupName }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            // ToInt turns the server's string answer into the returned group id, as in CreateUser.
            return response.Data.ToInt();
        }

        public OrganizationSecurityGroup GetSecurityGroupGeneralSettings(string groupName, string organizationId, bool notesOnly)
        {
            // notesOnly is passed into the route builder along with the names, so what the server
            // includes in the returned group depends on that flag; this method returns the object
            // unchanged.
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<OrganizationSecurityGroup>(EnviromentHelper.GetSecurityGroupGeneralSettings(groupName, organizationId, notesOnly)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            
            return response.Data;
            
        }

        public string[] GetSecurityGroupsByMember(string accountName, string orgDistinguishedName)
        {
            // Returns the group names for the account inside the organization at
            // orgDistinguishedName, exactly as the server sends them.
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string[]>(EnviromentHelper.GetSecurityGroupsByMember(accountName, orgDistinguishedName)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        public bool ValidateCredentials(string login, string password, string orgDistinguishedName)
        {
            // The credentials are posted in a body, keeping the password out of the route.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.ValidateCredentials, new { login, password, orgDistinguishedName }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            // A failed request throws rather than returning false, so callers must handle an
            // exception separately from a rejected login, which comes back as false through
            // ToBool.
            return response.Data.ToBool();
        }

        public void DeleteSecurityGroup(string groupName, string organizationId)
        {
            // Removal is a DELETE with the group name and organization id in the route.
            var response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.DeleteSecurityGroup(groupName, organizationId)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            
        }

        public void SetSecurityGroupGeneralSettings(string organizationId, string groupName, string[] memberAccounts, string notes)
        {
            // memberAccounts is sent whole, as given, together with notes; changes to a single
            // member have their own calls in AddObjectToSecurityGroup and
            // DeleteObjectFromSecurityGroup.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetSecurityGroupGeneralSettings, new { organizationId, groupName, memberAccounts, notes }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            
        }

        public void AddObjectToSecurityGroup(string organizationId, string accountName, string groupName)
        {
            // All three values are placed both in the route and in the POST body.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.AddObjectToSecurityGroup(organizationId, accountName, groupName), new { organizationId, accountName, groupName }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            
        }

        public void DeleteObjectFromSecurityGroup(string organizationId, string accountName, string groupName)
        {
            // Removal puts the three values only in the route of a DELETE, whereas
            // AddObjectToSecurityGroup also posts them as a body.
            var response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.DeleteObjectFromSecurityGroup(organizationId, accountName, groupName)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
           
        }

        /// <summary>
        /// Nothing in the request marks a field as unchanged: every parameter, including password
        /// and the three trailing flags, is sent on each call.
        /// </summary>
        public void SetUserGeneralSettings(
            string organizationId, 
            string accountName,
            string displayName,
            string password,
            bool hideFromAddressBook, 
            bool disabled, 
            bool locked, 
            string firstName, 
            string initials,
            string lastName, 
            string address, 
            string city, 
            string state, 
            string zip, 
            string country, 
            string jobTitle, 
            string company, 
            string department, 
            string office, 
            string managerAccountName, 
            string businessPhone, 
            string fax, 
            string homePhone, 
            string mobilePhone, 
            string pager, 
            string webPage, 
            string notes, 
            string externalEmail,
            bool userMustChangePassword,
            bool passwordNeverExpires)
        {
            // With this many adjacent string parameters, swapping two at a call site (city and
            // state, for example) still compiles and sends the wrong values, so callers should use
            // named arguments.
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync(EnviromentHelper.OrgSetUserGeneralSettings, new
                    {
                        organizationId,
                        accountName,
                        displayName,
                        password,
                        hideFromAddressBook,
                        disabled,
                        locked,
                        firstName,
                        initials,
                        lastName,
                        address,
                        city,
                        state,
                        zip,
                        country,
                        jobTitle,
                        company,
                        department,
                        office,
                        managerAccountName,
                        businessPhone,
                        fax,
                        homePhone,
                        mobilePhone,
                        pager,
                        webPage,
                        notes,
                        externalEmail,
                        userMustChangePassword,
                        passwordNeverExpires
                    }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// sets users first and last name only
        /// </summary>
        public void SetUserGeneralSettingsNameOnly(
            string organizationId,
            string accountName,
            string firstName,
            string lastName)
        {
            // Uses its own fixed route, not OrgSetUserGeneralSettings, so only these four values
            // leave this method.
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync(EnviromentHelper.SetUserGeneralSettingsNameOnly, new
                    {
                        organizationId,
                        accountName,
                        firstName,
                        lastName
                    }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// sets Azure attributes of the users
        /// </summary>
        public ResultObject SetUserAzureAttributesSettings(
            string organizationId,
            string accountName,
            string displayName,
            string firstName,
            string lastName,
            string address,
            string city,
            string state,
            string zip,
            string country,
            string jobTitle,
            string department,
            string office,
            string managerAccountName,
            string businessPhone,
            string fax,
            string mobilePhone)
        {
            // This is the only method here typed to return a ResultObject; after the success check
            // it hands that object back unchanged, so any status it carries is left for the caller
            // to inspect.
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<ResultObject, object>(EnviromentHelper.SetUserAzureAttributesSettings, new
                    {
                        organizationId,
                        accountName,
                        displayName,
                        firstName,
                        lastName,
                        address,
                        city,
                        state,
                        zip,
                        country,
                        jobTitle,
                        department,
                        office,
                        managerAccountName,
                        businessPhone,
                        fax,
                        mobilePhone
                    }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// sets user password
        /// </summary>
        public void SetUserPassword(
            string organizationId,
            string accountName,
            string password)
        {
            // Only the organization id, account name and password are posted; the password stays
            // in the body.
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync(EnviromentHelper.SetUserPassword, new
                    {
                        organizationId,
                        accountName,
                        password
                    }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        public void SetUserPrincipalName(string organizationId, string accountName, string userPrincipalName)
        {
            // userPrincipalName is passed both to the route builder and in the PATCH body,
            // together with the two ids.
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPatchRequestAsync(EnviromentHelper.SetUserPrincipalName(organizationId, accountName, userPrincipalName), new
                    {
                        organizationId, 
                        accountName, 
                        userPrincipalName
                    }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        public void DeleteOrganizationDomain(string organizationDistinguishedName, string domain)
        {
            // Domain removal is a POST to a fixed route, not a DELETE, and its body has the same
            // two fields as CreateOrganizationDomain, so the route is all that tells the two calls
            // apart.
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync(EnviromentHelper.DeleteOrganizationDomain, new { organizationDistinguishedName, domain }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }


        public void CreateOrganizationDomain(string organizationDistinguishedName, string domain)
        {
            // The organization is named by distinguished name here, not by organizationId as in
            // most other methods.
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync(EnviromentHelper.CreateOrganizationDomain, new { organizationDistinguishedName, domain }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        public PasswordPolicyResult GetPasswordPolicy()
        {
            // Takes no arguments; the route is fixed and the policy comes back as a
            // PasswordPolicyResult.
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<PasswordPolicyResult>(EnviromentHelper.GetPasswordPolicy));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }
        
        public string GetSamAccountNameByUserPrincipalName(string organizationId, string userPrincipalName)
        {
            // Looks up the account name for a UPN inside one organization and returns the string
            // without conversion.
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetSamAccountNameByUserPrincipalName(organizationId, userPrincipalName)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        public bool DoesSamAccountNameExist(string accountName)
        {
            // The three existence checks each turn the server's string answer into a bool with
            // ToBool; this one sends only the account name in the route.
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.DoesSamAccountNameExist(accountName)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();
        }

        public bool DoesSamAccountNameExistNotKnown(string accountName, string knownObject)
        {
            // Like DoesSamAccountNameExist, but knownObject is posted alongside the name in a body
            // instead of being put in the route.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.DoesSamAccountNameExistNotKnown, new {accountName, knownObject}));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();

        }

        public bool DoesSamAccountNameExistInOrg(string accountName, string orgDistinguishedName)
        {
            // Narrows the check to one organization by passing its distinguished name to the route
            // builder.
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.DoesSamAccountNameExistInOrg(accountName, orgDistinguishedName)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();
        }

        public MappedDrive[] GetDriveMaps(string organizationId)
        {
            // Only the organization id goes in the route; the array of mapped drives is returned
            // as sent.
            var response =
                AsyncHelpers.RunSync(() =>
                    SendGetRequestAsync<MappedDrive[]>(EnviromentHelper.GetDriveMaps(organizationId)));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        public int CreateMappedDrive(string organizationId, string drive, string labelAs, string path)
        {
            // All four drive values are posted in a body, and the new mapping's id arrives as a
            // string and is converted by ToInt.
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<string, object> (EnviromentHelper.CreateMappedDrive, new { organizationId, drive, labelAs, path }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToInt();
        }

        public void DeleteMappedDrive(string organizationId, string drive)
        {
            // Removes a mapping named by drive; DeleteMappedDriveByPath does the same keyed by
            // path, and both are POSTs to fixed routes.
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync(EnviromentHelper.DeleteMappedDrive, new { organizationId, drive }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        public void DeleteMappedDriveByPath(string organizationId, string path)
        {
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync(EnviromentHelper.DeleteMappedDriveByPath, new { organizationId, path }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        public void DeleteMappedDrivesGPO(string organizationId)
        {
            // A DELETE with only the organization id in the route.
            var response =
                AsyncHelpers.RunSync(() =>
                    SendDeleteRequestAsync(EnviromentHelper.DeleteMappedDrivesGPO(organizationId)));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        public void SetDriveMapsTargetingFilter(string organizationId, ExchangeAccount[] accounts, string folderName)
        {
            // The request expects a string answer but Data is never read; only IsSuccess decides
            // the outcome. The whole ExchangeAccount array goes in the body.
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<string, object> (EnviromentHelper.SetDriveMapsTargetingFilter, new { organizationId, accounts, folderName }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        public void ChangeDriveMapFolderPath(string organizationId, string oldFolder, string newFolder)
        {
            // As with SetDriveMapsTargetingFilter, the string answer is discarded once the success
            // check passes.
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<string, object>(EnviromentHelper.ChangeDriveMapFolderPath, new { organizationId, oldFolder, newFolder }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        public List<OrganizationUser> GetOrganizationUsersWithExpiredPassword(string organizationId, int daysBeforeExpiration, int defaultMaxDays)
        {
            // The two numbers are passed to the route builder with the organization id, and the
            // list is returned as the server sends it.
            var response =
                AsyncHelpers.RunSync(() => SendGetRequestAsync<List<OrganizationUser>>(EnviromentHelper.GetOrganizationUsersWithExpiredPassword(organizationId, daysBeforeExpiration, defaultMaxDays)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        public void ApplyPasswordSettings(string organizationId, OrganizationPasswordSettings passwordSettings)
        {
            // The whole OrganizationPasswordSettings object is posted beside the id; the string
            // answer is not used.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.ApplyPasswordSettings, new { organizationId, passwordSettings }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// userSamAccountName defaults to null, so a call such as CheckPhoneNumberIsInUse("100")
        /// posts phoneNumber as "100" and userSamAccountName as null in the body.
        /// </summary>
        public bool CheckPhoneNumberIsInUse(string phoneNumber, string userSamAccountName = null)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.CheckPhoneNumberIsInUse, new { phoneNumber, userSamAccountName }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();
        }

        public OrganizationUser GetOrganizationUserWithExtraData(string loginName, string organizationId)
        {
            // Single-user form of GetOrganizationUsersWithExtraData; both values go only in the
            // route.
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<OrganizationUser>(EnviromentHelper.GetOrganizationUserWithExtraData(loginName, organizationId)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        public OrganizationUser[] GetOrganizationUsersWithExtraData(UserWithOrganizationId[] loginNamesByOrganizations)
        {
            // Posts the array of login-name/organization pairs as the body, as
            // GetOrganizationUsersPasswordNeverExpires does, but through its own route.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationUser[], UserWithOrganizationId[]>(EnviromentHelper.GetOrganizationUsersWithExtraData, loginNamesByOrganizations));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        public List<UserWithLastLogonDate> GetOrganizationUserLastLogons(string organizationId)
        {
            // Only the organization id goes in the route; the list of users with their last logon
            // dates is returned unchanged.
            var response =
                AsyncHelpers.RunSync(() => SendGetRequestAsync<List<UserWithLastLogonDate>>(EnviromentHelper.GetOrganizationUserLastLogons(organizationId)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        public List<DirectoryEntryForImport> FindOrgEntriesForImport(string organizationId, string locationId, string[] excludeNames)
        {
            // Restricts the search to one location by posting locationId; FindAllEntriesForImport
            // sends the same body without it. Both pass excludeNames through unchanged.
            var response =
                AsyncHelpers.RunSync(() => SendPostRequestAsync<List<DirectoryEntryForImport>, object>(EnviromentHelper.FindOrgEntriesForImport, new { organizationId, locationId, excludeNames }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        public List<DirectoryEntryForImport> FindAllEntriesForImport(string organizationId, string[] excludeNames)
        {
            var response =
                AsyncHelpers.RunSync(() => SendPostRequestAsync<List<DirectoryEntryForImport>, object>(EnviromentHelper.FindAllEntriesForImport, new { organizationId, excludeNames }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        public AclTestResult[] GetAdAclIssues()
        {
            // Takes no arguments and returns an array of results, unlike the per-organization
            // GetAclIssues, which returns a single result.
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<AclTestResult[]>(EnviromentHelper.GetAdAclIssues));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        public void FixAdAclIssue(string ouPath)
        {
            // ouPath itself is posted as the body, not wrapped in an object as the other POSTs do.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.FixAdAclIssue, ouPath));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        public AclTestResult GetAclIssues(string organizationId, string[] rdsCollections)
        {
            // Posts organizationId with the rdsCollections list and gets back one AclTestResult
            // for that organization.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AclTestResult, object>(EnviromentHelper.GetAclIssues, new { organizationId, rdsCollections }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        public void FixAclIssues(string organizationId, string[] rdsCollections)
        {
            // Sends the same body shape as GetAclIssues, so the same arguments can be passed to
            // the check and then to this call.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.FixAclIssues, new { organizationId, rdsCollections }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }
    }
}
