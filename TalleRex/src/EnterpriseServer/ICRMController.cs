/*
 * Declares the CRM contract for organizations and their CRM users. It covers creating and deleting
 * an organization, collation, currency and language-pack lookups by package or by service,
 * counting, listing and paging users, roles, business units, CAL types, user state, and database
 * size limits.
 */
using System;
using System.Collections.Generic;

using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.ResultObjects;

namespace TalleRex.EnterpriseServer
{
    public interface ICRMController
    {
        string GetOrganizationCRMUniqueName(string orgName);
        /// <summary>
        /// Takes the base currency, region, collation and base language code that the new CRM
        /// organization is created with.
        /// </summary>
        OrganizationResult CreateOrganization(int organizationId, string baseCurrencyCode, string baseCurrencyName, string baseCurrencySymbol, string regionName, int userId, string collation, int baseLanguageCode);
        StringArrayResultObject GetCollationByServiceId(int serviceId);
        StringArrayResultObject GetCollation(int packageId);
        CurrencyArrayResultObject GetCurrencyByServiceId(int serviceId);
        CurrencyArrayResultObject GetCurrency(int packageId);
        ResultObject DeleteOrganization(int organizationId);

        /// <summary>
        /// CALType is passed as a plain int here and in CreateCRMUser and SetUserCALType.
        /// </summary>
        IntResult GetCRMUsersCount(int itemId, string name, string email, int CALType);

        List<OrganizationUser> GetCRMOrganizationUsers(int itemId);

        /// <summary>
        /// Filters by name and email, sorts by a column and direction, and pages by start row and
        /// count.
        /// </summary>
        OrganizationUsersPagedResult GetCRMUsers(
            int itemId,
            string sortColumn,
            string sortDirection,
            string name,
            string email,
            int startRow, int count);

        UserResult CreateCRMUser(OrganizationUser user, int packageId, int itemId, Guid businessUnitId, int CALType);

        CRMBusinessUnitsResult GetCRMBusinessUnits(int itemId, int packageId);

        CrmRolesResult GetCRMRoles(int itemId, int accountId, int packageId);

        /// <summary>
        /// Returns only the Guid for an account; GetCrmUser returns a full result object that also
        /// needs the item id.
        /// </summary>
        Guid GetCrmUserId(int accountId);
        CrmUserResult GetCrmUser(int itemId, int accountId);

        ResultObject SetUserRoles(int itemId, int accountId, int packageId, Guid[] roles);

        ResultObject SetUserCALType(int itemId, int accountId, int packageId, int CALType);

        ResultObject ChangeUserState(int itemId, int accountId, bool disable);

        /// <summary>
        /// Sizes are longs; SetMaxDBSize is paired with GetMaxDBSize, and GetDBSize reports the
        /// current size.
        /// </summary>
        ResultObject SetMaxDBSize(int itemId, int packageId, long maxSize);

        long GetDBSize(int itemId, int packageId);

        long GetMaxDBSize(int itemId, int packageId);

        int[] GetInstalledLanguagePacks(int packageId);

        int[] GetInstalledLanguagePacksByServiceId(int serviceId);
    }
}
