// The "Organizations" service that TalleRex.Server's OrganizationsController creates with `new Organizations()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Core.Web;
using TalleRex.Providers;
using TalleRex.Providers.OS;
using System.Collections.Generic;
using TalleRex.Core;
using TalleRex.Providers.Base.HostedSolution.ACL;
using TalleRex.Providers.Base.HostedSolution.Import;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrganizationPasswordSettings = TalleRex.Providers.Base.HostedSolution.OrganizationPasswordSettings;
using UserWithOrganizationId = TalleRex.Providers.Base.HostedSolution.UserWithOrganizationId;
using UserWithLastLogonDate = TalleRex.Providers.Base.HostedSolution.UserWithLastLogonDate;

namespace TalleRex.Providers.HostedSolution.WebServices
{
    public class Organizations : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.HostedSolution.IOrganization OrganizationsProvider
        {
            get { return (TalleRex.Providers.HostedSolution.IOrganization)Provider; }
        }

        public bool OrganizationExists(string organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' OrganizationExists", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.OrganizationExists(organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' OrganizationExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' OrganizationExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Organization CreateOrganization(string organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateOrganization", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.CreateOrganization(organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateOrganization", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateOrganization", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteOrganization(string organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteOrganization", ProviderSettings.ProviderName);
                OrganizationsProvider.DeleteOrganization(organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteOrganization", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteOrganization", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public OrganizationLocation CreateLocation(string organizationId, string locationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateLocation", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.CreateLocation(organizationId, locationId);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateLocation", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateLocation", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public OrganizationLocation GetLocationSettings(string organizationId, string locationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetLocationSettings", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.GetLocationSettings(organizationId, locationId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetLocationSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetLocationSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetLocationSettings(string organizationId, OrganizationLocation location)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetLocationSettings", ProviderSettings.ProviderName);
                OrganizationsProvider.SetLocationSettings(organizationId, location);
                TalleRex.Core.Log.WriteEnd("'{0}' SetLocationSettings", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetLocationSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteLocation(string organizationId, string locationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteLocation", ProviderSettings.ProviderName);
                OrganizationsProvider.DeleteLocation(organizationId, locationId);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteLocation", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteLocation", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void MoveUserToLocation(string loginName, string organizationId, string locationId, string newName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' MoveUserToLocation", ProviderSettings.ProviderName);
                OrganizationsProvider.MoveUserToLocation(loginName, organizationId, locationId, newName);
                TalleRex.Core.Log.WriteEnd("'{0}' MoveUserToLocation", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' MoveUserToLocation", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public int CreateUser(string organizationId, string loginName, string displayName, string upn, string password, bool enabled)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateUser", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.CreateUser(organizationId, loginName, displayName, upn, password, enabled);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateUser", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void AddProxyAddresses(string organizationId, string accountName, string primaryEmail, string[] alternativeEmails)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddProxyAddresses", ProviderSettings.ProviderName);
                OrganizationsProvider.AddProxyAddresses(organizationId, accountName, primaryEmail, alternativeEmails);
                TalleRex.Core.Log.WriteEnd("'{0}' AddProxyAddresses", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddProxyAddresses", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void EnableUser(string loginName, string organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' EnableUser", ProviderSettings.ProviderName);
                OrganizationsProvider.EnableUser(loginName, organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' EnableUser", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' EnableUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DisableUser(string loginName, string organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DisableUser", ProviderSettings.ProviderName);
                OrganizationsProvider.DisableUser(loginName, organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' DisableUser", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DisableUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteUser(string loginName, string organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteUser", ProviderSettings.ProviderName);
                OrganizationsProvider.DeleteUser(loginName, organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteUser", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public OrganizationUser GetUserGeneralSettings(string loginName, string organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetUserGeneralSettings", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.GetUserGeneralSettings(loginName, organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetUserGeneralSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetUserGeneralSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public OrganizationUser[] GetUsersGeneralSettings(string[] loginNames, string organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetUsersGeneralSettings", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.GetUsersGeneralSettings(loginNames, organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetUsersGeneralSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetUsersGeneralSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public int CreateSecurityGroup(string organizationId, string groupName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateSecurityGroup", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.CreateSecurityGroup(organizationId, groupName);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateSecurityGroup", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateSecurityGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public OrganizationSecurityGroup GetSecurityGroupGeneralSettings(string groupName, string organizationId, bool notesOnly)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSecurityGroupGeneralSettings", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.GetSecurityGroupGeneralSettings(groupName, organizationId, notesOnly);
                TalleRex.Core.Log.WriteEnd("'{0}' GetSecurityGroupGeneralSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSecurityGroupGeneralSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] GetSecurityGroupsByMember(string accountName, string orgDistinguishedName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSecurityGroupsByMember", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.GetSecurityGroupsByMember(accountName, orgDistinguishedName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetSecurityGroupsByMember", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSecurityGroupsByMember", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool ValidateCredentials(string login, string password, string orgDistinguishedName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ValidateCredentials", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.ValidateCredentials(login, password, orgDistinguishedName);
                TalleRex.Core.Log.WriteEnd("'{0}' ValidateCredentials", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ValidateCredentials", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteSecurityGroup(string groupName, string organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteSecurityGroup", ProviderSettings.ProviderName);
                OrganizationsProvider.DeleteSecurityGroup(groupName, organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteSecurityGroup", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteSecurityGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetSecurityGroupGeneralSettings(string organizationId, string groupName, string[] memberAccounts, string notes)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetSecurityGroupGeneralSettings", ProviderSettings.ProviderName);
                OrganizationsProvider.SetSecurityGroupGeneralSettings(organizationId, groupName, memberAccounts, notes);
                TalleRex.Core.Log.WriteEnd("'{0}' SetSecurityGroupGeneralSettings", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetSecurityGroupGeneralSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void AddObjectToSecurityGroup(string organizationId, string accountName, string groupName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddObjectToSecurityGroup", ProviderSettings.ProviderName);
                OrganizationsProvider.AddObjectToSecurityGroup(organizationId, accountName, groupName);
                TalleRex.Core.Log.WriteEnd("'{0}' AddObjectToSecurityGroup", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddObjectToSecurityGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteObjectFromSecurityGroup(string organizationId, string accountName, string groupName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteObjectFromSecurityGroup", ProviderSettings.ProviderName);
                OrganizationsProvider.DeleteObjectFromSecurityGroup(organizationId, accountName, groupName);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteObjectFromSecurityGroup", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteObjectFromSecurityGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetUserGeneralSettings(string organizationId, string accountName, string displayName, string password, bool hideFromAddressBook, bool disabled, bool locked, string firstName, string initials, string lastName, string address, string city, string state, string zip, string country, string jobTitle, string company, string department, string office, string managerAccountName, string businessPhone, string fax, string homePhone, string mobilePhone, string pager, string webPage, string notes, string externalEmail, bool userMustChangePassword, bool passwordNeverExpires)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetUserGeneralSettings", ProviderSettings.ProviderName);
                OrganizationsProvider.SetUserGeneralSettings(organizationId, accountName, displayName, password, hideFromAddressBook, disabled, locked, firstName, initials, lastName, address, city, state, zip, country, jobTitle, company, department, office, managerAccountName, businessPhone, fax, homePhone, mobilePhone, pager, webPage, notes, externalEmail, userMustChangePassword, passwordNeverExpires);
                TalleRex.Core.Log.WriteEnd("'{0}' SetUserGeneralSettings", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetUserGeneralSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetUserPasswordNeverExpires(string organizationId, string accountName, bool passwordNeverExpires)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetUserPasswordNeverExpires", ProviderSettings.ProviderName);
                OrganizationsProvider.SetUserPasswordNeverExpires(organizationId, accountName, passwordNeverExpires);
                TalleRex.Core.Log.WriteEnd("'{0}' SetUserPasswordNeverExpires", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetUserPasswordNeverExpires", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetUserGeneralSettingsNameOnly(string organizationId, string accountName, string firstName, string lastName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetUserGeneralSettingsNameOnly", ProviderSettings.ProviderName);
                OrganizationsProvider.SetUserGeneralSettingsNameOnly(organizationId, accountName, firstName, lastName);
                TalleRex.Core.Log.WriteEnd("'{0}' SetUserGeneralSettingsNameOnly", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetUserGeneralSettingsNameOnly", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetUserGeneralSettingsOfficeOnly(string organizationId, string accountName, string office)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetUserGeneralSettingsOfficeOnly", ProviderSettings.ProviderName);
                OrganizationsProvider.SetUserGeneralSettingsOfficeOnly(organizationId, accountName, office);
                TalleRex.Core.Log.WriteEnd("'{0}' SetUserGeneralSettingsOfficeOnly", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetUserGeneralSettingsOfficeOnly", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ResultObject SetUserAzureAttributesSettings(string organizationId, string accountName, string displayName, string firstName, string lastName, string address, string city, string state, string zip, string country, string jobTitle, string department, string office, string managerAccountName, string businessPhone, string fax, string mobilePhone)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetUserAzureAttributesSettings", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.SetUserAzureAttributesSettings(organizationId, accountName, displayName, firstName, lastName, address, city, state, zip, country, jobTitle, department, office, managerAccountName, businessPhone, fax, mobilePhone);
                TalleRex.Core.Log.WriteEnd("'{0}' SetUserAzureAttributesSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetUserAzureAttributesSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetUserPassword(string organizationId, string accountName, string password)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetUserPassword", ProviderSettings.ProviderName);
                OrganizationsProvider.SetUserPassword(organizationId, accountName, password);
                TalleRex.Core.Log.WriteEnd("'{0}' SetUserPassword", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetUserPassword", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetUserPrincipalName(string organizationId, string accountName, string userPrincipalName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetUserPrincipalName", ProviderSettings.ProviderName);
                OrganizationsProvider.SetUserPrincipalName(organizationId, accountName, userPrincipalName);
                TalleRex.Core.Log.WriteEnd("'{0}' SetUserPrincipalName", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetUserPrincipalName", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteOrganizationDomain(string organizationDistinguishedName, string domain)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteOrganizationDomain", ProviderSettings.ProviderName);
                OrganizationsProvider.DeleteOrganizationDomain(organizationDistinguishedName, domain);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteOrganizationDomain", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteOrganizationDomain", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateOrganizationDomain(string organizationDistinguishedName, string domain)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateOrganizationDomain", ProviderSettings.ProviderName);
                OrganizationsProvider.CreateOrganizationDomain(organizationDistinguishedName, domain);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateOrganizationDomain", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateOrganizationDomain", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.ResultObjects.PasswordPolicyResult GetPasswordPolicy()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetPasswordPolicy", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.GetPasswordPolicy();
                TalleRex.Core.Log.WriteEnd("'{0}' GetPasswordPolicy", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetPasswordPolicy", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string GetSamAccountNameByUserPrincipalName(string organizationId, string userPrincipalName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSamAccountNameByUserPrincipalName", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.GetSamAccountNameByUserPrincipalName(organizationId, userPrincipalName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetSamAccountNameByUserPrincipalName", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSamAccountNameByUserPrincipalName", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool DoesSamAccountNameExist(string accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DoesSamAccountNameExist", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.DoesSamAccountNameExist(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' DoesSamAccountNameExist", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DoesSamAccountNameExist", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool DoesSamAccountNameExistNotKnown(string accountName, string knownObject)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DoesSamAccountNameExistNotKnown", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.DoesSamAccountNameExistNotKnown(accountName, knownObject);
                TalleRex.Core.Log.WriteEnd("'{0}' DoesSamAccountNameExistNotKnown", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DoesSamAccountNameExistNotKnown", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool DoesSamAccountNameExistInOrg(string accountName, string orgDistinguishedName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DoesSamAccountNameExistInOrg", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.DoesSamAccountNameExistInOrg(accountName, orgDistinguishedName);
                TalleRex.Core.Log.WriteEnd("'{0}' DoesSamAccountNameExistInOrg", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DoesSamAccountNameExistInOrg", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public MappedDrive[] GetDriveMaps(string organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDriveMaps", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.GetDriveMaps(organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDriveMaps", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDriveMaps", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public int CreateMappedDrive(string organizationId, string drive, string labelAs, string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateMappedDrive", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.CreateMappedDrive(organizationId, drive, labelAs, path);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateMappedDrive", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateMappedDrive", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteMappedDrive(string organizationId, string drive)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteMappedDrive", ProviderSettings.ProviderName);
                OrganizationsProvider.DeleteMappedDrive(organizationId, drive);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteMappedDrive", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteMappedDrive", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteMappedDriveByPath(string organizationId, string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteMappedDriveByPath", ProviderSettings.ProviderName);
                OrganizationsProvider.DeleteMappedDriveByPath(organizationId, path);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteMappedDriveByPath", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteMappedDriveByPath", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteMappedDrivesGPO(string organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteMappedDrivesGPO", ProviderSettings.ProviderName);
                OrganizationsProvider.DeleteMappedDrivesGPO(organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteMappedDrivesGPO", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteMappedDrivesGPO", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetDriveMapsTargetingFilter(string organizationId, ExchangeAccount[] accounts, string folderName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetDriveMapsTargetingFilter", ProviderSettings.ProviderName);
                OrganizationsProvider.SetDriveMapsTargetingFilter(organizationId, accounts, folderName);
                TalleRex.Core.Log.WriteEnd("'{0}' SetDriveMapsTargetingFilter", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetDriveMapsTargetingFilter", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ChangeDriveMapFolderPath(string organizationId, string oldFolder, string newFolder)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ChangeDriveMapFolderPath", ProviderSettings.ProviderName);
                OrganizationsProvider.ChangeDriveMapFolderPath(organizationId, oldFolder, newFolder);
                TalleRex.Core.Log.WriteEnd("'{0}' ChangeDriveMapFolderPath", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ChangeDriveMapFolderPath", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<OrganizationUser> GetOrganizationUsersWithExpiredPassword(string organizationId, int daysBeforeExpiration, int defaultMaxDays)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetOrganizationUsersWithExpiredPassword", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.GetOrganizationUsersWithExpiredPassword(organizationId, daysBeforeExpiration, defaultMaxDays);
                TalleRex.Core.Log.WriteEnd("'{0}' GetOrganizationUsersWithExpiredPassword", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetOrganizationUsersWithExpiredPassword", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public OrganizationUser[] GetOrganizationUsersPasswordNeverExpires(UserWithOrganizationId[] loginNamesByOrganizations)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetOrganizationUsersPasswordNeverExpires", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.GetOrganizationUsersPasswordNeverExpires(loginNamesByOrganizations);
                TalleRex.Core.Log.WriteEnd("'{0}' GetOrganizationUsersPasswordNeverExpires", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetOrganizationUsersPasswordNeverExpires", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ApplyPasswordSettings(string organizationId, OrganizationPasswordSettings passwordSettings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ApplyPasswordSettings", ProviderSettings.ProviderName);
                OrganizationsProvider.ApplyPasswordSettings(organizationId, passwordSettings);
                TalleRex.Core.Log.WriteEnd("'{0}' ApplyPasswordSettings", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ApplyPasswordSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool CheckPhoneNumberIsInUse(string phoneNumber, string userSamAccountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CheckPhoneNumberIsInUse", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.CheckPhoneNumberIsInUse(phoneNumber, userSamAccountName);
                TalleRex.Core.Log.WriteEnd("'{0}' CheckPhoneNumberIsInUse", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CheckPhoneNumberIsInUse", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public OrganizationUser GetOrganizationUserWithExtraData(string loginName, string organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetOrganizationUserWithExtraData", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.GetOrganizationUserWithExtraData(loginName, organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetOrganizationUserWithExtraData", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetOrganizationUserWithExtraData", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public OrganizationUserWhenChanged[] GetOrganizationUsersWhenChanged(string orgDistinguishedName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetOrganizationUsersWhenChanged", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.GetOrganizationUsersWhenChanged(orgDistinguishedName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetOrganizationUsersWhenChanged", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetOrganizationUsersWhenChanged", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public OrganizationUser[] GetOrganizationUsersWithExtraData(UserWithOrganizationId[] loginNamesByOrganizations)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetOrganizationUsersWithExtraData", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.GetOrganizationUsersWithExtraData(loginNamesByOrganizations);
                TalleRex.Core.Log.WriteEnd("'{0}' GetOrganizationUsersWithExtraData", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetOrganizationUsersWithExtraData", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<UserWithLastLogonDate> GetOrganizationUserLastLogons(string organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetOrganizationUserLastLogons", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.GetOrganizationUserLastLogons(organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetOrganizationUserLastLogons", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetOrganizationUserLastLogons", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<DirectoryEntryForImport> FindOrgEntriesForImport(string organizationId, string locationId, string[] excludeNames)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' FindOrgEntriesForImport", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.FindOrgEntriesForImport(organizationId, locationId, excludeNames);
                TalleRex.Core.Log.WriteEnd("'{0}' FindOrgEntriesForImport", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' FindOrgEntriesForImport", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<DirectoryEntryForImport> FindAllEntriesForImport(string organizationId, string[] excludeNames)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' FindAllEntriesForImport", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.FindAllEntriesForImport(organizationId, excludeNames);
                TalleRex.Core.Log.WriteEnd("'{0}' FindAllEntriesForImport", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' FindAllEntriesForImport", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public AclTestResult[] GetAdAclIssues()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetAdAclIssues", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.GetAdAclIssues();
                TalleRex.Core.Log.WriteEnd("'{0}' GetAdAclIssues", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetAdAclIssues", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void FixAdAclIssue(string ouPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' FixAdAclIssue", ProviderSettings.ProviderName);
                OrganizationsProvider.FixAdAclIssue(ouPath);
                TalleRex.Core.Log.WriteEnd("'{0}' FixAdAclIssue", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' FixAdAclIssue", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public AclTestResult GetAclIssues(string organizationId, string[] rdsCollections)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetAclIssues", ProviderSettings.ProviderName);
                var result = OrganizationsProvider.GetAclIssues(organizationId, rdsCollections);
                TalleRex.Core.Log.WriteEnd("'{0}' GetAclIssues", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetAclIssues", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void FixAclIssues(string organizationId, string[] rdsCollections)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' FixAclIssues", ProviderSettings.ProviderName);
                OrganizationsProvider.FixAclIssues(organizationId, rdsCollections);
                TalleRex.Core.Log.WriteEnd("'{0}' FixAclIssues", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' FixAclIssues", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}
