namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>The account holding the e-mail address, 0 when none does (procedure GetExchangeAccountIdByEmailAddress, Migration 3088).</summary>
        int GetExchangeAccountIdByEmailAddress(string emailAddress);

        /// <summary>Sets ExchangeOrganizations.TeamsUserPlanId, the organization's default Teams user plan (no TalleRex.EnterpriseServer.DataBase procedure does it).</summary>
        void SetOrganizationDefaultTeamsUserPlan(int itemId, int planId);
    }
}
