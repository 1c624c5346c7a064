/*
 * Reads the selected user's hosting plans and add-ons from the package service, and turns a plan's
 * quota dataset into the plan's Groups and Quotas arrays. Each listing method is a single service
 * call, and the variants differ only in their two trailing arguments. The parse method reads two
 * tables in order. It builds the enabled group list first because it then filters the quota rows
 * against that list.
 */
using System.Collections.Generic;
using System.Data;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal
{
	public class HostingPlansHelper
	{
        public DataSet GetRawHostingPlans()
	    {
			return ES.Services.Packages.GetHostingPlans(PanelSecurity.SelectedUserId, null, false);
	    }


        public DataSet GetRawHostingAddons()
        {
            return ES.Services.Packages.GetHostingAddons(PanelSecurity.SelectedUserId, null, false);
        }


        public DataSet GetHostingPlansInherited()
        {
            return ES.Services.Packages.GetHostingPlans(PanelSecurity.SelectedUserId, true, false);
        }

        public DataSet GetHostingPlansInheritedImportAll()
        {
            return ES.Services.Packages.GetHostingPlans(PanelSecurity.SelectedUserId, true, true);
        }

        public DataSet GetHostingAddonsInherited()
        {
            return ES.Services.Packages.GetHostingAddons(PanelSecurity.SelectedUserId, true, false);
        }

        public DataSet GetHostingAddonsInheritedImportAll()
        {
            return ES.Services.Packages.GetHostingAddons(PanelSecurity.SelectedUserId, true, true);
        }

        /// <summary>
        /// Replaces plan.Groups and plan.Quotas. Table 0 must hold the group rows and table 1 the
        /// quota rows, and a DBNull in any column that is cast throws InvalidCastException.
        /// </summary>
        public void GetHostingPlanQuotasParsed(ref HostingPlanInfo plan)
        {
            DataSet ds = ES.Services.Packages.GetHostingPlanQuotas(-1, plan.PlanId, -1);

            List<HostingPlanGroupInfo> groups = new List<HostingPlanGroupInfo>();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                bool enabled = (bool)row["Enabled"];
                // Disabled groups are skipped, so every group stored on the plan has Enabled set
                // to true.
                if (!enabled)
                    continue;

                HostingPlanGroupInfo group = new HostingPlanGroupInfo();
                group.GroupId = (int)row["GroupID"];
                group.Enabled = enabled;
                group.CalculateBandwidth = (bool)row["CalculateBandwidth"];
                group.CalculateDiskSpace = (bool)row["CalculateDiskSpace"];
                groups.Add(group);
            }

            plan.Groups = groups.ToArray();


            List<HostingPlanQuotaInfo> quotas = new List<HostingPlanQuotaInfo>();
            foreach (DataRow row in ds.Tables[1].Rows)
            {
                int groupId = (int)row["GroupId"];
                // A quota is kept only when its group survived the first loop. For example, if
                // group 1 is enabled and group 2 is disabled, the quota rows for group 2 are
                // dropped. The lookup is a linear scan of the groups for each quota row.
                if (!groups.Exists(delegate(HostingPlanGroupInfo g)
                {
                    return g.GroupId == groupId;
                }))
                    continue;

                HostingPlanQuotaInfo quota = new HostingPlanQuotaInfo();
                quota.QuotaId = (int)row["QuotaId"];
                quota.QuotaValue = (int)row["QuotaValue"];
                quotas.Add(quota);
            }

            plan.Quotas = quotas.ToArray();
        }


    }
}
