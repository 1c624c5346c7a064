// The "CRM" service that TalleRex.Server's CRMController creates with `new CRM()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using TalleRex.Providers.CRM;
using TalleRex.Core.Web;
using System;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.Providers.CRM.WebServices
{
    public class CRM : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.CRM.ICRM CRMProvider
        {
            get { return (TalleRex.Providers.CRM.ICRM)Provider; }
        }

        public TalleRex.Providers.Common.OrganizationResult CreateOrganization(System.Guid organizationId, string organizationUniqueName, string organizationFriendlyName, int baseLanguageCode, string ou, string baseCurrencyCode, string baseCurrencyName, string baseCurrencySymbol, string initialUserDomainName, string initialUserFirstName, string initialUserLastName, string initialUserPrimaryEmail, string organizationCollation, long maxSize)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateOrganization", ProviderSettings.ProviderName);
                var result = CRMProvider.CreateOrganization(organizationId, organizationUniqueName, organizationFriendlyName, baseLanguageCode, ou, baseCurrencyCode, baseCurrencyName, baseCurrencySymbol, initialUserDomainName, initialUserFirstName, initialUserLastName, initialUserPrimaryEmail, organizationCollation, maxSize);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateOrganization", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateOrganization", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] GetSupportedCollationNames()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSupportedCollationNames", ProviderSettings.ProviderName);
                var result = CRMProvider.GetSupportedCollationNames();
                TalleRex.Core.Log.WriteEnd("'{0}' GetSupportedCollationNames", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSupportedCollationNames", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.HostedSolution.Currency[] GetCurrencyList()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetCurrencyList", ProviderSettings.ProviderName);
                var result = CRMProvider.GetCurrencyList();
                TalleRex.Core.Log.WriteEnd("'{0}' GetCurrencyList", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetCurrencyList", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public int[] GetInstalledLanguagePacks()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetInstalledLanguagePacks", ProviderSettings.ProviderName);
                var result = CRMProvider.GetInstalledLanguagePacks();
                TalleRex.Core.Log.WriteEnd("'{0}' GetInstalledLanguagePacks", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetInstalledLanguagePacks", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.Common.ResultObject DeleteOrganization(System.Guid orgId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteOrganization", ProviderSettings.ProviderName);
                var result = CRMProvider.DeleteOrganization(orgId);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteOrganization", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteOrganization", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public UserResult CreateCRMUser(OrganizationUser user, string orgName, System.Guid organizationId, System.Guid baseUnitId, int CALType)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateCRMUser", ProviderSettings.ProviderName);
                var result = CRMProvider.CreateCRMUser(user, orgName, organizationId, baseUnitId, CALType);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateCRMUser", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateCRMUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public CRMBusinessUnitsResult GetOrganizationBusinessUnits(System.Guid organizationId, string orgName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetOrganizationBusinessUnits", ProviderSettings.ProviderName);
                var result = CRMProvider.GetOrganizationBusinessUnits(organizationId, orgName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetOrganizationBusinessUnits", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetOrganizationBusinessUnits", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public CrmRolesResult GetAllCrmRoles(string orgName, System.Guid businessUnitId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetAllCrmRoles", ProviderSettings.ProviderName);
                var result = CRMProvider.GetAllCrmRoles(orgName, businessUnitId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetAllCrmRoles", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetAllCrmRoles", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public CrmRolesResult GetCrmUserRoles(string orgName, System.Guid userId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetCrmUserRoles", ProviderSettings.ProviderName);
                var result = CRMProvider.GetCrmUserRoles(orgName, userId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetCrmUserRoles", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetCrmUserRoles", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ResultObject SetUserRoles(string orgName, System.Guid userId, System.Guid[] roles)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetUserRoles", ProviderSettings.ProviderName);
                var result = CRMProvider.SetUserRoles(orgName, userId, roles);
                TalleRex.Core.Log.WriteEnd("'{0}' SetUserRoles", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetUserRoles", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ResultObject SetUserCALType(string orgName, System.Guid userId, int CALType)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetUserCALType", ProviderSettings.ProviderName);
                var result = CRMProvider.SetUserCALType(orgName, userId, CALType);
                TalleRex.Core.Log.WriteEnd("'{0}' SetUserCALType", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetUserCALType", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public CrmUserResult GetCrmUserByDomainName(string domainName, string orgName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetCrmUserByDomainName", ProviderSettings.ProviderName);
                var result = CRMProvider.GetCrmUserByDomainName(domainName, orgName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetCrmUserByDomainName", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetCrmUserByDomainName", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public CrmUserResult GetCrmUserById(System.Guid crmUserId, string orgName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetCrmUserById", ProviderSettings.ProviderName);
                var result = CRMProvider.GetCrmUserById(crmUserId, orgName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetCrmUserById", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetCrmUserById", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ResultObject ChangeUserState(bool disable, string orgName, System.Guid crmUserId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ChangeUserState", ProviderSettings.ProviderName);
                var result = CRMProvider.ChangeUserState(disable, orgName, crmUserId);
                TalleRex.Core.Log.WriteEnd("'{0}' ChangeUserState", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ChangeUserState", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public long GetDBSize(System.Guid organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDBSize", ProviderSettings.ProviderName);
                var result = CRMProvider.GetDBSize(organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDBSize", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDBSize", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public long GetMaxDBSize(System.Guid organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetMaxDBSize", ProviderSettings.ProviderName);
                var result = CRMProvider.GetMaxDBSize(organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetMaxDBSize", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetMaxDBSize", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ResultObject SetMaxDBSize(System.Guid organizationId, long maxSize)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetMaxDBSize", ProviderSettings.ProviderName);
                var result = CRMProvider.SetMaxDBSize(organizationId, maxSize);
                TalleRex.Core.Log.WriteEnd("'{0}' SetMaxDBSize", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetMaxDBSize", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}
