using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer.Code.Packages
{
    /// <summary>
    /// A space's quotas, settings and bandwidth/disk space figures.
    /// </summary>
    public partial class PackageController
    {
        public DataSet GetPackageQuotas(int packageId)
        {
            return _dataProvider.GetPackageQuotas(ActorId, packageId);
        }

        public DataSet GetPackageQuotas(int packageId, bool excludeMSOQuotas, bool excludeOverridenQuotas)
        {
            DataSet ds = GetPackageQuotas(packageId);
            DataTable quotas = ds.Tables[1];

            if (excludeMSOQuotas)
            {
                foreach (DataRow row in quotas.Rows.Cast<DataRow>().Where(r => ((string)r["QuotaName"]).StartsWith(MsoQuotaPrefix, StringComparison.Ordinal)).ToList())
                {
                    quotas.Rows.Remove(row);
                }
            }

            if (excludeOverridenQuotas)
            {
                // the values the space's plan gives, in place of those the space overrides
                PackageInfo package = GetPackage(packageId);
                if (package != null && package.OverrideQuotas && package.PlanId > 0)
                {
                    Dictionary<int, int> planValues = _dataProvider.GetHostingPlanQuotasInfo(package.PlanId).ToDictionary(q => q.QuotaId, q => q.QuotaValue);
                    foreach (DataRow row in quotas.Rows)
                    {
                        if (planValues.TryGetValue((int)row["QuotaID"], out int planValue))
                        {
                            row["QuotaValue"] = planValue;
                        }
                    }
                }
            }

            return ds;
        }

        public DataSet GetPackageQuotasForEdit(int packageId)
        {
            return _dataProvider.GetPackageQuotasForEdit(ActorId, packageId);
        }

        public int GetPackageQuotaUsage(int packageId, int quotaId)
        {
            return _dataProvider.GetPackageQuotaUsage(packageId, quotaId);
        }

        public QuotaValueInfo GetPackageQuotaWithoutRefreshLicense(int packageId, string quotaName)
        {
            QuotaValueInfo quota = ObjectUtils.FillObjectFromDataReader<QuotaValueInfo>(_dataProvider.GetPackageQuota(ActorId, packageId, quotaName));
            if (quota != null)
            {
                quota.QuotaExhausted = quota.QuotaAllocatedValue != -1 && quota.QuotaUsedValue >= quota.QuotaAllocatedValue;
            }

            return quota;
        }

        public QuotaValueInfo GetLicenseQuota(string quotaName)
        {
            QuotaValueInfo quota = ObjectUtils.FillObjectFromDataReader<QuotaValueInfo>(_dataProvider.GetLicenseQuota(quotaName));
            if (quota != null)
            {
                quota.QuotaExhausted = quota.QuotaAllocatedValue != -1 && quota.QuotaUsedValue >= quota.QuotaAllocatedValue;
            }

            return quota;
        }

        public PackageSettings GetPackageSettings(int packageId, string settingsName)
        {
            // the space's own settings or those it takes from its parents; empty when none stands
            return ReadPackageSettings(ActorId, packageId, settingsName) ?? new PackageSettings { PackageId = packageId, SettingsName = settingsName };
        }

        public PackageSettings GetPackageSettingsRecord(int userId, int packageId, string settingsName)
        {
            // as the given user reads them; null when there are none
            return ReadPackageSettings(userId, packageId, settingsName);
        }

        public int UpdatePackageSettings(PackageSettings settings)
        {
            int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            int packageCheck = _securityContext.CheckPackage(settings.PackageId, DemandPackage.IsActive);
            if (packageCheck < 0)
            {
                return packageCheck;
            }

            var doc = new XmlDocument();
            XmlElement root = doc.CreateElement("properties");
            foreach (string[] pair in settings.SettingsArray ?? new string[0][])
            {
                XmlElement node = doc.CreateElement("property");
                node.SetAttribute("name", pair[0]);
                node.SetAttribute("value", pair[1]);
                root.AppendChild(node);
            }

            _dataProvider.UpdatePackageSettings(ActorId, settings.PackageId, settings.SettingsName, root.OuterXml);
            return 0;
        }

        public DataSet GetPackagesBandwidthPaged(int userId, int packageId, DateTime startDate, DateTime endDate, string sortColumn, int startRow,
            int maximumRows)
        {
            return _dataProvider.GetPackagesBandwidthPaged(ActorId, userId, packageId, startDate, endDate, sortColumn, startRow, maximumRows);
        }

        public DataSet GetPackagesDiskspacePaged(int userId, int packageId, string sortColumn, int startRow, int maximumRows)
        {
            return _dataProvider.GetPackagesDiskspacePaged(ActorId, userId, packageId, sortColumn, startRow, maximumRows);
        }

        public DataSet GetPackageBandwidth(int packageId, DateTime startDate, DateTime endDate)
        {
            return _dataProvider.GetPackageBandwidth(ActorId, packageId, startDate, endDate);
        }

        public DataSet GetPackageDiskspace(int packageId)
        {
            return _dataProvider.GetPackageDiskspace(ActorId, packageId);
        }

        /// <summary>
        /// The stored settings (PropertyName/PropertyValue rows) read with the given actor's rights; null when none stands.
        /// </summary>
        private PackageSettings ReadPackageSettings(int actorId, int packageId, string settingsName)
        {
            var settings = new PackageSettings { PackageId = packageId, SettingsName = settingsName };
            bool any = false;

            using (IDataReader reader = _dataProvider.GetPackageSettings(actorId, packageId, settingsName))
            {
                while (reader.Read())
                {
                    settings[(string)reader["PropertyName"]] = reader["PropertyValue"] as string;
                    any = true;
                }
            }

            return any ? settings : null;
        }
    }
}
