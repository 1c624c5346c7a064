/*
 * Reads and writes domain-registrar data for hosting packages in SQL Server: shopper ids,
 * registered domain rows, the top-level-domain policy list, and quota lookups that tie add-on
 * plans to top-level domains. Most methods build a parameterized command with SqlCommandBuilder
 * from an anonymous object, whose property names serve as column or parameter names, and run it
 * against ConnectionString. The two quota checks call SqlHelper directly. Package-scoped lookups
 * resolve the package's user and registrar service first. Each top-level domain gets a
 * power-of-two Flag, and an add-on plan's quota value is tested against these flags bitwise, so
 * one quota number can cover several top-level domains.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using TalleRex.EnterpriseServer.Base.DomainRegistrar;
using Microsoft.ApplicationBlocks.Data;
using TalleRex.Providers.DomainRegistrar;

namespace TalleRex.EnterpriseServer
{
    public class DomainRegistrarDataProvider : DataProviderBase<DomainRegistrarDataProvider>
    {
        public int? GetPackageServiceId(int packageId, SqlTransaction trans = null)
        {
            // Delegates to the base overload with the fixed name "DomainRegistrar"; trans lets a
            // caller do the lookup inside a transaction it already holds.
            return GetPackageServiceId(packageId, "DomainRegistrar", trans);
        }

        public string GetShopperId(int packageId)
        {
            var serviceId = GetPackageServiceId(packageId);
            // Shopper ids are keyed by user and service, not by package, so two packages of the
            // same user under the same service share one shopper id.
            var cmd = new SqlCommandBuilder().AddObject(new { userId = GetPackageUserId(packageId), serviceId }).GetCommand(@"SELECT ShopperId FROM DomainRegistrarShoppers WHERE UserId=@userId AND serviceId=@serviceId");
            return cmd.ExecuteScalar<string>(ConnectionString);
        }

        public int GetPackageUserId(int packageId, SqlTransaction trans = null)
        {
            var cmd = new SqlCommandBuilder().AddObject(new { packageId }).GetCommand("SELECT UserId FROM Packages WHERE PackageId=@packageId");
            // The optional transaction is passed through so the read can join a caller's open
            // transaction.
            return cmd.ExecuteScalar<int>(ConnectionString, trans);
        }

        public void SetShopperId(int packageId, string shopperId)
        {
            var serviceId = GetPackageServiceId(packageId);
            // Always an insert: calling this again for the same user and service does not update
            // the existing row.
            var cmd = new SqlCommandBuilder().AddObject(new { userId = GetPackageUserId(packageId), serviceId, shopperId }).GetInsertCommand("DomainRegistrarShoppers");
            cmd.ExecuteNonQuery(ConnectionString);
        }

        public int CreateDomain(int packageId, Contact contact, bool autoRenew, int periodYears, bool privacy, string domain, string orderId, int subscriptionId, int cynedexDomainId)
        {
            // The contact's properties are added under the "Contact" name, and premium is always
            // stored as false. SelectScopeIdentity appends a read of SCOPE_IDENTITY(), so the
            // scalar returned is the new row's Id.
            var cmd = new SqlCommandBuilder().AddObject("Contact", contact).AddObject(new { packageId, periodYears, orderId, autoRenew, domain, privacy, premium = false, subscriptionId, cynedexDomainId })
                .GetInsertCommand("DomainRegistrarDomains").SelectScopeIdentity(SqlDbType.Int);
            return cmd.ExecuteScalar<int>(ConnectionString);
        }

        public void DeleteDomain(int packageId, int id, Action act)
        {
            using (var con = new SqlConnection(ConnectionString))
            {
                con.Open();
                using (var trans = con.BeginTransaction())
                {
                    // Matching on both packageId and id keeps the delete from removing a row that
                    // belongs to another package.
                    var cmd = new SqlCommandBuilder().AddObject(new { packageId, id })
                        .GetDeleteCommand("DomainRegistrarDomains");
                    cmd.ExecuteNonQuery(trans);
                    // The callback runs after the delete but before Commit. If it throws, the
                    // transaction is disposed without committing, so the row delete is rolled
                    // back.
                    act();
                    trans.Commit();
                }
            }

        }

        public List<DomainRegistrarDomain> GetDomains(int packageId)
        {
            var cmd = new SqlCommandBuilder().AddObject(new { packageId }).GetSelectCommand("DomainRegistrarDomains");
            return cmd.All<DomainRegistrarDomain>(ConnectionString);
        }

        public DomainRegistrarDomain GetDomain(int packageId, int id)
        {
            var cmd = new SqlCommandBuilder().AddObject(new { packageId, id }).GetSelectCommand("DomainRegistrarDomains");
            return cmd.First<DomainRegistrarDomain>(ConnectionString, null, (c, rdr, result) =>
            {
                // NameServers is stored as one comma-joined string, the form UpdateDomain writes.
                // A NULL column turns into "" through DBNull.ToString, and a blank or whitespace
                // value gives an empty array. Otherwise the string is split without trimming, so
                // "ns1.x.com,ns2.x.com" gives two entries.
                result.NameServers = rdr["NameServers"].ToString().Trim().Length == 0 ? new string[0] : rdr["NameServers"].ToString().Split(',');
            });
        }

        public DomainRegistrarDomain GetDomainByCynedexDomainId(int cynedexDomainId)
        {
            var cmd = new SqlCommandBuilder().AddObject(new { cynedexDomainId }).GetSelectCommand("DomainRegistrarDomains");
            // Uses the same name-server mapping as GetDomain, looked up by the linked Domains id
            // instead of by package.
            return cmd.First<DomainRegistrarDomain>(ConnectionString, null, (c, rdr, result) =>
            {
                result.NameServers = rdr["NameServers"].ToString().Trim().Length == 0 ? new string[0] : rdr["NameServers"].ToString().Split(',');
            });
        }

        public DomainRegistrarDomain GetDomainByName(int packageId, string name)
        {
            var cmd = new SqlCommandBuilder().AddObject(new { packageId, name }).GetSelectCommand("DomainRegistrarDomains");
            // Finds a domain by exact name within one package, with the same name-server mapping;
            // UpdateDomain uses it to find the local row.
            return cmd.First<DomainRegistrarDomain>(ConnectionString, null, (c, rdr, result) =>
            {
                result.NameServers = rdr["NameServers"].ToString().Trim().Length == 0 ? new string[0] : rdr["NameServers"].ToString().Split(',');
            });
        }

        public void UpdateDomainContact(int packageId, int id, Contact contact)
        {
            var obj = new { packageId, id };
            // Id and PackageId are the key columns of the update, so only the contact columns
            // change.
            var cmd = new SqlCommandBuilder().AddObject(obj).AddObject("Contact", contact).GetUpdateCommand("DomainRegistrarDomains", new[] { "Id", "PackageId" });
            cmd.ExecuteNonQuery(ConnectionString);
        }

        public void SetDomainPrivacyOrder(int packageId, int domainId, string orderid)
        {
            var domainObj = new { PackageId = packageId, Id = domainId };
            // nameof yields "Id" and "PackageId" as key columns, so the only column set is
            // orderid.
            var cmd = new SqlCommandBuilder().AddObject(domainObj).AddObject(new { orderid }).GetUpdateCommand("DomainRegistrarDomains", new[] { nameof(domainObj.Id), nameof(domainObj.PackageId) });
            cmd.ExecuteNonQuery(ConnectionString);
        }

        public void UpdateDomainDnsRefreshed(int packageId, int domainId, bool value)
        {
            var domainObj = new { PackageId = packageId, Id = domainId };
            // The flag is written to the column named value, keyed on Id and PackageId.
            var cmd = new SqlCommandBuilder().AddObject(domainObj).AddObject(new { value }).GetUpdateCommand("DomainRegistrarDomains", new[] { nameof(domainObj.Id), nameof(domainObj.PackageId) });
            cmd.ExecuteNonQuery(ConnectionString);
        }

        public void UpdateDomain(int packageId, RegistredDomain domain)
        {
            var cynedexDomain = GetDomainByName(packageId, domain.Name);
            // The local row found by name supplies the Id used as the update key, so the
            // registrar's DomainId is written as an ordinary data column. Name servers are joined
            // with "," to match the split in the Get methods.
            var cmd = new SqlCommandBuilder().AddObject(new
            {
                packageId,
                domain.DomainId,
                domain.Name,
                domain.Status,
                domain.Expires,
                domain.ExpirationProtected,
                domain.HoldRegistrar,
                domain.Locked,
                domain.Privacy,
                domain.RenewAuto,
                domain.Renewable,
                domain.RenewDeadline,
                domain.TransferProtected,
                domain.CreatedAt,
                domain.AuthCode,
                NameServers = string.Join(",", domain.NameServers),
                domain.Active,
                cynedexDomain.Id
            }).GetUpdateCommand("DomainRegistrarDomains", new[] { "Id" });
            cmd.ExecuteNonQuery(ConnectionString);
            // When the registrar row is linked to a Domains row, that row's ExpirationDate is set
            // from the registrar's expiry date in a second, separate statement.
            if (cynedexDomain.CynedexDomainId.HasValue)
            {
                cmd = new SqlCommandBuilder().AddObject(new
                {
                    DomainID = cynedexDomain.CynedexDomainId,
                    ExpirationDate = domain.Expires
                }).GetUpdateCommand("Domains", new[] { "DomainID" });
                cmd.ExecuteNonQuery(ConnectionString);
            }
        }

        public int? GetRegistredDomainIdByCynedexDomainId(int id)
        {
            // Looks up the registrar row linked to a Domains id; the nullable result type leaves
            // room for the case where no such row exists.
            var cmd = new SqlCommandBuilder().AddObject(new { id })
                .GetCommand(
                    @"SELECT Id FROM DomainRegistrarDomains WHERE CynedexDomainId=@id");
            return cmd.ExecuteScalar<int?>(ConnectionString);
        }

        /// <summary>
        /// Syncs the stored top-level-domain list to the given array without hard deletes. Names
        /// present in both are revived and get the given ProductId, stored names absent from the
        /// array are soft-deleted, and new names are inserted.
        /// </summary>
        public void SetPolicyTopLevelDomains(PolicyTopLevelDoman[] domains)
        {
            using (var con = new SqlConnection(ConnectionString))
            {
                con.Open();
                using (var trans = con.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    // Soft-deleted rows are read too, so a returning name is revived with its old
                    // Flag instead of being inserted again.
                    var topLevelDomains = new SqlCommandBuilder().GetSelectCommand("DomainRegistrarTopLevelDomains").All<PolicyTopLevelDoman>(ConnectionString);
                    // A name that appears twice in domains makes ToDictionary throw before any
                    // write happens.
                    var domainsDic = domains.ToDictionary(o => o.Name, o => o.ProductId);
                    // Updates a row only when it needs a change: it is soft-deleted, or its
                    // ProductId differs from the one given. Clearing DeletedAt revives it.
                    foreach (var topLevelDomain in topLevelDomains.Where(o => domainsDic.ContainsKey(o.Name) && (o.DeletedAt != null || (o.ProductId != domainsDic[o.Name]))))
                    {
                        var cmd = new SqlCommandBuilder().AddObject(new
                        {
                            DeletedAt = default(DateTime?),
                            topLevelDomain.Id,
                            ProductId = domainsDic[topLevelDomain.Name]
                        }).GetUpdateCommand("DomainRegistrarTopLevelDomains", new[] { "Id" });
                        cmd.ExecuteNonQuery(trans);
                    }

                    // Only live rows are soft-deleted, so a row already deleted keeps its original
                    // DeletedAt.
                    foreach (var topLevelDomain in topLevelDomains.Where(o => o.DeletedAt == null && !domainsDic.ContainsKey(o.Name)))
                    {
                        var cmd = new SqlCommandBuilder().AddObject(new
                        {
                            DeletedAt = DateTime.Now,
                            topLevelDomain.Id,
                        }).GetUpdateCommand("DomainRegistrarTopLevelDomains", new[] { "Id" });
                        cmd.ExecuteNonQuery(trans);
                    }

                    // The maximum covers soft-deleted rows as well, so a Flag is never reused.
                    // With existing flags 1, 2 and 4, the first new name gets 8 and the next gets
                    // 16. An empty table starts at 1.
                    var newFlag = topLevelDomains.Any() ? topLevelDomains.Max(o => o.Flag) * 2 : 1;
                    foreach (var domainName in domainsDic.Keys.Where(o => topLevelDomains.All(o1 => o1.Name != o)))
                    {
                        var cmd = new SqlCommandBuilder().AddObject(new
                        {
                            Name = domainName,
                            Flag = newFlag,
                            ProductId = domainsDic[domainName]
                        }).GetInsertCommand("DomainRegistrarTopLevelDomains");
                        cmd.ExecuteNonQuery(trans);
                        newFlag *= 2;
                    }

                    trans.Commit();
                }
            }
        }

        public List<PolicyTopLevelDoman> GetPolicyTopLevelDomains()
        {
            // Every row is loaded, and soft-deleted ones are dropped in memory.
            return new SqlCommandBuilder().GetSelectCommand("DomainRegistrarTopLevelDomains")
                .All<PolicyTopLevelDoman>(ConnectionString).Where(o => o.DeletedAt == null).ToList();
        }

        private string GetEcProductSubquery(string packageParameter) => $@"SELECT DISTINCT p.PlanId
FROM EcProductPrices p
JOIN Packages package ON package.PackageID={packageParameter}
LEFT JOIN (SELECT * FROM EcSubscriptions
WHERE PackageAddonID is null
	and ArchivedAt is null 
	and CanceledAt is null) s ON s.PackageId = package.PackageID
LEFT JOIN EcProducts pr ON pr.PlanId =package.PlanID
WHERE
	(s.PackageId IS NULL AND pr.PlanId IS NOT NULL)
	OR (s.PackageId IS NOT NULL AND p.ParentPriceId = s.PriceId)";

        /// <summary>
        /// True when at least one add-on plan from that subquery has a nonzero top-level-domain
        /// quota. The plan must be owned by the OwnerId of the package's user.
        /// </summary>
        public bool AnyEcProduct(int packageId)
        {
            var cmd = new SqlCommandBuilder().AddObject(new { packageId })
                .GetCommand($@" SELECT 
pr.PlanId
FROM ({GetEcProductSubquery("@packageId")}) pr
JOIN HostingPlans pl ON pl.PlanID = pr.PlanId
JOIN Users u ON pl.UserId=u.OwnerId
JOIN Packages p ON p.UserId=u.UserId
JOIN HostingPlanQuotas pq ON pq.PlanID = pl.PlanId
JOIN Quotas q ON q.QuotaID = pq.QuotaID
WHERE 
    p.PackageId=@packageId
    AND pl.IsAddon=1
	AND q.QuotaName='DomainRegistrar.TopLevelDomains'
	AND ISNULL(pq.QuotaValue, 0) <> 0");
            return cmd.Any(ConnectionString);
        }

        public List<int> GetEcProductTopLevelDomainsQuotaValues(int packageId, int? planId)
        {
            // A null planId drops the plan filter, so every matching add-on contributes its quota
            // bitmask. A value limits the result to that one plan.
            var cmd = new SqlCommandBuilder().AddObject(new { packageId, planId })
                .GetCommand($@" SELECT 
pq.QuotaValue
FROM ({GetEcProductSubquery("@packageId")}) pr
JOIN HostingPlans pl ON pl.PlanID = pr.PlanId
JOIN Users u ON pl.UserId=u.OwnerId
JOIN Packages p ON p.UserId=u.UserId
JOIN HostingPlanQuotas pq ON pq.PlanID = pl.PlanId
JOIN Quotas q ON q.QuotaID = pq.QuotaID
WHERE 
    p.PackageId=@packageId
    AND pl.IsAddon=1
    AND (@planId IS NULL OR ISNULL(@planId,-1) = pl.PlanId)
	AND q.QuotaName='DomainRegistrar.TopLevelDomains'
	AND ISNULL(pq.QuotaValue, 0) <> 0");
            return cmd.All<int>(ConnectionString);
        }

        public bool IsTopLevelDomainQuotaByPlanId(int planId)
        {
            var value = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, @"
                    SELECT QuotaValue 
                    FROM HostingPlanQuotas hpq
	                    JOIN Quotas q ON hpq.QuotaID = q.QuotaID
                    WHERE QuotaName = @QuotaName
	                    AND ISNULL(QuotaValue,0) <> 0
	                    AND PlanID = @PlanId
                ", new SqlParameter("@QuotaName", "DomainRegistrar.TopLevelDomains"), new SqlParameter("@PlanId", planId));
            // No row, or a NULL value, gives false. The query already excludes zero, so any
            // returned row gives true.
            return Convert.ToInt32(value == null || value is DBNull ? 0 : value) != 0;
        }

        public bool IsTopLevelDomainQuotaByPackageAddonId(int packageAddonId)
        {
            // Same check as IsTopLevelDomainQuotaByPlanId, reaching the plan through the package
            // add-on.
            var value = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, @"
                    SELECT QuotaValue 
                    FROM HostingPlanQuotas hpq
	                    JOIN Quotas q ON hpq.QuotaID = q.QuotaID
                        JOIN PackageAddons pa ON pa.PlanId=hpq.PlanId
                    WHERE QuotaName = @QuotaName
	                    AND ISNULL(QuotaValue,0) <> 0
	                    AND pa.PackageAddonId = @PackageAddonId
                ", new SqlParameter("@QuotaName", "DomainRegistrar.TopLevelDomains"), new SqlParameter("@PackageAddonId", packageAddonId));
            return Convert.ToInt32(value == null || value is DBNull ? 0 : value) != 0;
        }

        public int GetEcProductId(int packageId, long topLevelDomainFlag)
        {
            // Picks an add-on plan whose quota bitmask contains every bit of topLevelDomainFlag.
            // For example, quota 5 (flags 1 and 4) matches flag 4 because 5 & 4 = 4, but not flag
            // 2. Only the first matching PlanId is returned.
            var cmd = new SqlCommandBuilder().AddObject(new { packageId, topLevelDomainFlag }).GetCommand($@" SELECT 
pr.PlanId
FROM ({GetEcProductSubquery("@packageId")}) pr
JOIN HostingPlans pl ON pl.PlanID = pr.PlanId
JOIN Users u ON pl.UserId=u.OwnerId
JOIN Packages p ON p.UserId=u.UserId
JOIN HostingPlanQuotas pq ON pq.PlanID = pl.PlanId
JOIN Quotas q ON q.QuotaID = pq.QuotaID
WHERE 
    p.PackageId=@packageId
    AND pl.IsAddon=1
	AND q.QuotaName='DomainRegistrar.TopLevelDomains'
	AND (ISNULL(pq.QuotaValue, 0) & @topLevelDomainFlag) = @topLevelDomainFlag"
            );
            return cmd.First<int>(ConnectionString);
        }

        public List<TopLevelDomainProductInfo> GetAllEcProducts()
        {
            // Not scoped to a package: lists every add-on plan that is also an EcProduct and has a
            // nonzero top-level-domain quota, with its name and bitmask.
            var proccmd = new SqlCommandBuilder().GetCommand($@" SELECT 
 pr.PlanId, pr.Name, pq.QuotaValue
FROM HostingPlans pl
JOIN HostingPlanQuotas pq ON pq.PlanID = pl.PlanId
JOIN Quotas q ON q.QuotaID = pq.QuotaID
JOIN EcProducts pr ON pr.PlanId =pl.PlanID
WHERE 
    pl.IsAddon=1
	AND q.QuotaName='DomainRegistrar.TopLevelDomains'
	AND ISNULL(pq.QuotaValue, 0) <> 0"
            );
            return proccmd.All<TopLevelDomainProductInfo>(ConnectionString);
        }

        public int GetQuotaIdByName(string quotaName)
        {
            var cmd = new SqlCommandBuilder().AddObject(new {quotaName}).GetCommand("SELECT QuotaID FROM Quotas WHERE QuotaName=@quotaName");
            return cmd.ExecuteScalar<int>(ConnectionString);
        }

        public IEnumerable<DomainRegistrarDomain> GetRegistredDomainBySubscriptionId(int id)
        {
            // Returns every registrar row linked to the given subscription, across all packages.
            var cmd = new SqlCommandBuilder().AddObject(new { SubscriptionId = id })
                .GetSelectCommand("DomainRegistrarDomains");
            return cmd.All<DomainRegistrarDomain>(ConnectionString);
        }

        public bool DomainExists(string domain)
        {
            // Checks across all packages. The Domains table is searched by DomainName first, and
            // the registrar table by Name only when that finds nothing.
            bool exists = new SqlCommandBuilder().AddObject(new {DomainName = domain}).GetSelectCommand("Domains").Any(ConnectionString);

            if (!exists)
            {
                exists = new SqlCommandBuilder().AddObject(new { Name = domain }).GetSelectCommand("DomainRegistrarDomains").Any(ConnectionString);
            }

            return exists;
        }

        public int? GetExistingDomainId(int packageId, string domain)
        {
            // Matches the exact domain name within the package's Domains rows.
            return new SqlCommandBuilder().AddObject(new { domain, packageId }).GetCommand(@"SELECT DomainId FROM Domains WHERE PackageId=@packageId AND DomainName=@domain").First<int?>(ConnectionString);
        }

        public string GetUserSettingsValueByPackageId(int packageId, string settingName, string propertyName)
        {
            // Resolves the package's user, then reads one property of one named settings group for
            // that user.
            var cmd = new SqlCommandBuilder().AddObject(new {packageId, settingName, propertyName})
                .GetCommand(
                    @"SELECT us.PropertyValue
FROM Packages p
JOIN UserSettings us ON us.UserID = p.UserID
WHERE p.PackageID = @packageId AND us.SettingsName = @settingName AND us.PropertyName = @propertyName");
            return cmd.ExecuteScalar<string>(ConnectionString);
        }
    }
}
