/*
 * Reads and writes a package's domain-registrar data in SQL Server: its shopper id, its registered
 * domains, and the list of allowed top-level domains that add-on plans grant through a quota.
 * Nearly every method builds one statement with SqlCommandBuilder from an anonymous object whose
 * property names match column and parameter names, then runs it on its own. DeleteDomain and
 * SetPolicyTopLevelDomains are the exceptions and group their writes in an explicit transaction.
 * Top-level domains each own a power-of-two Flag, and a plan's "DomainRegistrar.TopLevelDomains"
 * quota value is read as a bitmask of those flags, which GetEcProductId tests bit by bit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using TalleRex.Core.Common.Providers.Base.DomainRegistrar;
using TalleRex.CoreEnterpriseServer.Base.DomainRegistrar;

namespace TalleRex.EnterpriseServer
{
    public class DomainRegistrarDataProvider : DataProviderBase<DomainRegistrarDataProvider>
    {
        /// <summary>
        /// Passes the "DomainRegistrar" group name to the base overload, so it finds the package's
        /// registrar service id; the result is null when there is none.
        /// </summary>
        public int? GetPackageServiceId(int packageId, SqlTransaction trans = null)
        {
            return GetPackageServiceId(packageId, "DomainRegistrar", trans);
        }

        /// <summary>
        /// The shopper row is keyed on both the package's owning user and its registrar service, so
        /// two packages of one user on the same service share one shopper id.
        /// </summary>
        public string GetShopperId(int packageId)
        {
            var serviceId = GetPackageServiceId(packageId);

            return new SqlCommandBuilder()
                .AddObject(new { UserId = GetPackageUserId(packageId), ServiceId = serviceId })
                .GetCommand(@"SELECT ShopperId FROM DomainRegistrarShoppers WHERE UserId=@userId AND serviceId=@serviceId")
                .ExecuteScalar<string>();
        }

        public int GetPackageUserId(int packageId, SqlTransaction trans = null)
        {
            return new SqlCommandBuilder()
                .AddObject(new { PackageId = packageId })
                .GetCommand(@"SELECT UserId FROM Packages WHERE PackageId=@packageId")
                .ExecuteScalar<int>(trans);
        }

        /// <summary>
        /// Inserts a new row rather than updating one, so calling it twice for the same user and
        /// service adds a second row.
        /// </summary>
        public void SetShopperId(int packageId, string shopperId)
        {
            var serviceId = GetPackageServiceId(packageId);

            new SqlCommandBuilder()
                .AddObject(new { UserId = GetPackageUserId(packageId), ServiceId = serviceId, ShopperId = shopperId })
                .GetInsertCommand("DomainRegistrarShoppers")
                .ExecuteNonQuery();
        }

        /// <summary>
        /// Inserts the domain row and returns its new identity value through SelectScopeIdentity.
        /// The contact is added under the "Contact" name apart from the other values, and
        /// IsFailover is always stored as false here.
        /// </summary>
        public int CreateDomain(int packageId,
            Contact contact, bool autoRenew,
            int periodYears, bool privacy,
            string domain, string orderId,
            int subscriptionId, int cynedexDomainId)
        {
            return new SqlCommandBuilder()
                .AddObject("Contact", contact)
                .AddObject(new
                {
                    PackageId = packageId,
                    PeriodYears = periodYears,
                    OrderId = orderId,
                    AutoRenew = autoRenew,
                    Name = domain,
                    Privacy = privacy,
                    IsFailover = false,
                    SubscriptionId = subscriptionId,
                    CynedexDomainId = cynedexDomainId,
                })
                .GetInsertCommand("DomainRegistrarDomains")
                .SelectScopeIdentity(SqlDbType.Int)
                .ExecuteScalar<int>();
        }

        /// <summary>
        /// The delete runs inside a transaction and the callback runs after it but before Commit.
        /// If act throws, Commit is never reached and disposing the transaction rolls the delete
        /// back, so the row survives when the follow-up work fails.
        /// </summary>
        public void DeleteDomain(int packageId, int id, Action act)
        {
            using (var con = new SqlConnection(ConnectionString))
            {
                con.Open();
                using (var trans = con.BeginTransaction())
                {
                    new SqlCommandBuilder()
                        .AddObject(new { PackageId = packageId, Id = id })
                        .GetDeleteCommand("DomainRegistrarDomains")
                        .ExecuteNonQuery(trans);

                    act();

                    trans.Commit();
                }
            }
        }

        public List<DomainRegistrarDomain> GetDomains(int packageId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { PackageId = packageId })
                .GetSelectCommand("DomainRegistrarDomains")
                .All<DomainRegistrarDomain>();
        }

        /// <summary>
        /// Returns a single row matched on both package and id. The NameServers column holds a
        /// comma-separated list: a null, empty or blank value becomes an empty array, and
        /// "ns1.a.com,ns2.a.com" becomes two entries. The pieces are not trimmed, so a stored "ns1,
        /// ns2" keeps the leading space in its second entry.
        /// </summary>
        public DomainRegistrarDomain GetDomain(int packageId, int id)
        {
            return new SqlCommandBuilder()
                .AddObject(new { PackageId = packageId, Id = id })
                .GetSelectCommand("DomainRegistrarDomains")
                .First<DomainRegistrarDomain>(action: (cmd, rdr, result) => 
                {
                    result.NameServers = rdr["NameServers"].ToString().Trim().Length == 0 ? new string[0] : rdr["NameServers"].ToString().Split(',');
                });
        }

        /// <summary>
        /// Same NameServers handling as GetDomain, but the row is matched only by the linked
        /// Domains id, with no package check.
        /// </summary>
        public DomainRegistrarDomain GetDomainByCynedexDomainId(int cynedexDomainId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { CynedexDomainId = cynedexDomainId })
                .GetSelectCommand("DomainRegistrarDomains")
                .First<DomainRegistrarDomain>(action: (cmd, rdr, result) =>
                {
                    result.NameServers = rdr["NameServers"].ToString().Trim().Length == 0 ? new string[0] : rdr["NameServers"].ToString().Split(',');
                });
        }

        /// <summary>
        /// Same NameServers handling as GetDomain, with the row matched by package and domain name.
        /// UpdateDomain relies on this lookup to find the row id.
        /// </summary>
        public DomainRegistrarDomain GetDomainByName(int packageId, string name)
        {
            return new SqlCommandBuilder()
                .AddObject(new { PackageId = packageId, Name = name })
                .GetSelectCommand("DomainRegistrarDomains")
                .First<DomainRegistrarDomain>(action: (cmd, rdr, result) =>
                {
                    result.NameServers = rdr["NameServers"].ToString().Trim().Length == 0 ? new string[0] : rdr["NameServers"].ToString().Split(',');
                });
        }

        /// <summary>
        /// PackageId is named as a key column together with Id, so a domain id that belongs to
        /// another package matches no row.
        /// </summary>
        public void UpdateDomainContact(int packageId, int id, Contact contact)
        {
            new SqlCommandBuilder()
                .AddObject(new { PackageId = packageId, Id = id })
                .AddObject("Contact", contact)
                .GetUpdateCommand("DomainRegistrarDomains", "Id", "PackageId")
                .ExecuteNonQuery();
        }

        /// <summary>
        /// The update is keyed on Id, which this object supplies.
        /// </summary>
        public void SetDomainPrivacyOrder(int packageId, int domainId, string orderid)
        {
            new SqlCommandBuilder()
                .AddObject(new
                {
                    PackageId = packageId,
                    Id = domainId,
                })
                .AddObject(new
                {
                    PrivacyOrderId = orderid,
                })
                .GetUpdateCommand("DomainRegistrarDomains", "Id", "PackageId")
                .ExecuteNonQuery();
        }

        /// <summary>
        /// The update is keyed on Id, which this object supplies.
        /// </summary>
        public void UpdateDomainDnsRefreshed(int packageId, int domainId, bool value)
        {
            new SqlCommandBuilder()
                .AddObject(new
                {
                    PackageId = packageId,
                    Id = domainId,
                })
                .AddObject(new
                {
                    DnsRefreshed = value,
                })
                .GetUpdateCommand("DomainRegistrarDomains", "Id", "PackageId")
                .ExecuteNonQuery();
        }

        /// <summary>
        /// Copies a registrar's view of a domain onto the stored row. The row is found by name
        /// within the package, and its Id is then the only key of the update.
        /// </summary>
        public void UpdateDomain(int packageId, RegistredDomain domain)
        {
            var existingDomain = GetDomainByName(packageId, domain.Name);
#pragma warning disable IDE0037
            // NameServers is joined with commas, which is the format that GetDomain and the other
            // readers split back into an array.
            var par = new { PackageId = packageId, DomainId = domain.DomainId, Name = domain.Name, Status = domain.Status, Expires = domain.Expires, ExpirationProtected = domain.ExpirationProtected, HoldRegistrar = domain.HoldRegistrar, Locked = domain.Locked, Privacy = domain.Privacy, RenewAuto = domain.RenewAuto, Renewable = domain.Renewable, RenewDeadline = domain.RenewDeadline, TransferProtected = domain.TransferProtected, CreatedAt = domain.CreatedAt, AuthCode = domain.AuthCode, NameServers = String.Join(",", domain.NameServers), Active = domain.Active, Id = existingDomain.Id };
#pragma warning restore IDE0037
            new SqlCommandBuilder()
                .AddObject(par)
                .GetUpdateCommand("DomainRegistrarDomains", "Id")
                .ExecuteNonQuery();

            // When the registrar row is linked to a Domains row, the new expiry date is copied
            // there as well. This is a separate statement that runs after the first update.
            if (existingDomain.CynedexDomainId != null)
            {
                new SqlCommandBuilder()
                    .AddObject(new
                    {
                        DomainID = existingDomain.CynedexDomainId,
                        ExpirationDate = domain.Expires,
                    })
                    .GetUpdateCommand("Domains", "DomainID")
                    .ExecuteNonQuery();
            }
        }

        public int? GetRegistredDomainIdByCynedexDomainId(int id)
        {
            // The anonymous property is named id so that it binds to @id in the query. The result
            // is null when no row carries that linked id.
            return new SqlCommandBuilder()
                .AddObject(new { id })
                .GetCommand("SELECT Id FROM DomainRegistrarDomains WHERE CynedexDomainId=@id")
                .ExecuteScalar<int?>();
        }

        #region TopLevelDomains
        /// <summary>
        /// Brings the stored top-level-domain list into line with the given one inside one
        /// RepeatableRead transaction. Rows are never physically deleted, so each name keeps its
        /// flag bit for good.
        /// </summary>
        public void SetPolicyTopLevelDomains(PolicyTopLevelDoman[] domains)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var trans = connection.BeginTransaction(System.Data.IsolationLevel.RepeatableRead))
                {
                    var existDomains = new SqlCommandBuilder()
                                        .GetSelectCommand("DomainRegistrarTopLevelDomains")
                                        .All<PolicyTopLevelDoman>();
                    // A name that appears twice in the input makes ToDictionary throw before any
                    // write, and the uncommitted transaction is rolled back on dispose.
                    var domainsDic = domains.ToDictionary(o => o.Name, o => o.ProductId);

                    // Existing names that are in the input are restored when they were
                    // soft-deleted, or moved to the new product when their ProductId differs.
                    // Either way DeletedAt is cleared.
                    foreach (var domain in existDomains.Where(o => domainsDic.ContainsKey(o.Name) && (o.DeletedAt != null || o.ProductId != domainsDic[o.Name])))
                    {
                        new SqlCommandBuilder()
                        .AddObject(new
                        {
                            DeletedAt = default(DateTime?),
                            Id = domain.Id,
                            ProductId = domainsDic[domain.Name],
                        })
                        .GetUpdateCommand("DomainRegistrarTopLevelDomains", "Id")
                        .ExecuteNonQuery(trans);
                    }

                    // Active names that are missing from the input are soft-deleted by stamping
                    // DeletedAt with the local time.
                    foreach (var domain in existDomains.Where(o => o.DeletedAt == null && !domainsDic.ContainsKey(o.Name)))
                    {
                        new SqlCommandBuilder()
                        .AddObject(new
                        {
                            DeletedAt = DateTime.Now,
                            Id = domain.Id,
                        })
                        .GetUpdateCommand("DomainRegistrarTopLevelDomains", "Id")
                        .ExecuteNonQuery(trans);
                    }

                    // New names take flags above the highest existing one, deleted rows included,
                    // so no bit is reused. With existing flags 1, 2 and 4, the next names get 8,
                    // then 16. An empty table starts at 1.
                    long flag = existDomains.Any() ? existDomains.Max(o => o.Flag) * 2 : 1;

                    foreach (var domain in domainsDic.Keys.Where(o => existDomains.All(o1 => o1.Name != o)))
                    {
                        new SqlCommandBuilder()
                        .AddObject(new { Name = domain, Flag = flag, ProductId = domainsDic[domain] })
                        .GetInsertCommand("DomainRegistrarTopLevelDomains")
                        .ExecuteNonQuery(trans);
                        // Doubling keeps each flag a single distinct bit, so a quota value can
                        // combine several of them.
                        flag *= 2;
                    }

                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Reads every row and drops soft-deleted ones in memory rather than in SQL.
        /// </summary>
        public List<PolicyTopLevelDoman> GetPolicyTopLevelDomains()
        {
            return new SqlCommandBuilder()
                        .GetSelectCommand("DomainRegistrarTopLevelDomains")
                        .All<PolicyTopLevelDoman>()
                        .Where(o => o.DeletedAt == null)
                        .ToList();
        }

        private string GetEcProductSubquery(string packageParameter)
        {
            return $@"SELECT DISTINCT p.PlanId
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
        }

        /// <summary>
        /// True when at least one candidate plan is an add-on plan of the package user's owner and
        /// carries a non-zero top-level-domain quota.
        /// </summary>
        public bool AnyEcProduct(int packageId)
        {
            return new SqlCommandBuilder()
                        .AddObject(new { PackageId = packageId })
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
	AND ISNULL(pq.QuotaValue, 0) <> 0")
.Any();
        }

        /// <summary>
        /// Returns the quota bitmasks of the qualifying add-on plans. A null planId drops the plan
        /// filter; otherwise only that plan's value is returned.
        /// </summary>
        public List<int> GetEcProductTopLevelDomainsQuotaValues(int packageId, int? planId)
        {
            return new SqlCommandBuilder()
                        .AddObject(new { PackageId = packageId, PlanId = planId })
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
	AND ISNULL(pq.QuotaValue, 0) <> 0")
    .All<int>();
        }

        /// <summary>
        /// The query already excludes zero quotas, so any returned value means true. No row or a
        /// null value yields 0 and therefore false.
        /// </summary>
        public bool IsTopLevelDomainQuotaByPlanId(int planId)
        {
            var res = Microsoft.ApplicationBlocks.Data.SqlHelper.ExecuteScalar(ConnectionString, System.Data.CommandType.Text, @"
                    SELECT QuotaValue 
                    FROM HostingPlanQuotas hpq
	                    JOIN Quotas q ON hpq.QuotaID = q.QuotaID
                    WHERE QuotaName = @QuotaName
	                    AND ISNULL(QuotaValue,0) <> 0
	                    AND PlanID = @PlanId
                ",
                new SqlParameter("@QuotaName", "DomainRegistrar.TopLevelDomains"),
                new SqlParameter("@PlanId", planId)
                );
            return (res == null || res is DBNull ? 0 : (int)res) != 0;
        }

        /// <summary>
        /// Same test as IsTopLevelDomainQuotaByPlanId, but the plan is reached through the package
        /// add-on's PlanId.
        /// </summary>
        public bool IsTopLevelDomainQuotaByPackageAddonId(int packageAddonId)
        {
            var res = Microsoft.ApplicationBlocks.Data.SqlHelper.ExecuteScalar(ConnectionString, System.Data.CommandType.Text, @"
                    SELECT QuotaValue 
                    FROM HostingPlanQuotas hpq
	                    JOIN Quotas q ON hpq.QuotaID = q.QuotaID
                        JOIN PackageAddons pa ON pa.PlanId=hpq.PlanId
                    WHERE QuotaName = @QuotaName
	                    AND ISNULL(QuotaValue,0) <> 0
	                    AND pa.PackageAddonId = @PackageAddonId
                ",
                new SqlParameter("@QuotaName", "DomainRegistrar.TopLevelDomains"),
                new SqlParameter("@PackageAddonId", packageAddonId)
                );
            return (res == null || res is DBNull ? 0 : (int)res) != 0;
        }

        /// <summary>
        /// Picks the first qualifying add-on plan whose quota bitmask contains every bit of
        /// topLevelDomainFlag. For example, a quota of 5 matches flags 1 and 4 but not 2. A flag
        /// with several bits requires all of them.
        /// </summary>
        public int GetEcProductId(int packageId, long topLevelDomainFlag)
        {
            return new SqlCommandBuilder()
                            .AddObject(new { PackageId = packageId, topLevelDomainFlag })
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
	AND (ISNULL(pq.QuotaValue, 0) & @topLevelDomainFlag) = @topLevelDomainFlag")
    .First<int>();
        }

        /// <summary>
        /// Unlike the per-package queries, this lists every add-on product plan with a non-zero
        /// top-level-domain quota, with no package or subscription filter.
        /// </summary>
        public List<TopLevelDomainProductInfo> GetAllEcProducts()
        {
            return new SqlCommandBuilder()
                .GetCommand($@" SELECT 
 pr.PlanId, pr.Name, pq.QuotaValue
FROM HostingPlans pl
JOIN HostingPlanQuotas pq ON pq.PlanID = pl.PlanId
JOIN Quotas q ON q.QuotaID = pq.QuotaID
JOIN EcProducts pr ON pr.PlanId =pl.PlanID
WHERE 
    pl.IsAddon=1
	AND q.QuotaName='DomainRegistrar.TopLevelDomains'
	AND ISNULL(pq.QuotaValue, 0) <> 0")
    .All<TopLevelDomainProductInfo>();
        }

        /// <summary>
        /// Looks the quota up by its name, for example "DomainRegistrar.TopLevelDomains".
        /// </summary>
        public int GetQuotaIdByName(string quotaName)
        {
            return new SqlCommandBuilder()
                            .AddObject(new { quotaName })
                            .GetCommand("SELECT QuotaID FROM Quotas WHERE QuotaName=@quotaName")
                            .ExecuteScalar<int>();
        }
        #endregion

        /// <summary>
        /// Returns every registrar domain tied to the subscription, across packages.
        /// </summary>
        public IEnumerable<DomainRegistrarDomain> GetRegistredDomainBySubscriptionId(int id)
        {
            return new SqlCommandBuilder()
                .AddObject(new { SubscriptionId = id })
                .GetSelectCommand("DomainRegistrarDomains")
                .All<DomainRegistrarDomain>();
        }

        /// <summary>
        /// Checks the general Domains table first and the registrar table only when that finds
        /// nothing, because || stops early. The two tables use different column names for the
        /// domain name.
        /// </summary>
        public bool DomainExists(string domain)
        {
            return new SqlCommandBuilder()
                .AddObject(new { DomainName = domain })
                .GetSelectCommand("Domains")
                .Any()
                || new SqlCommandBuilder()
                .AddObject(new { Name = domain })
                .GetSelectCommand("DomainRegistrarDomains")
                .Any();
        }

        /// <summary>
        /// Looks only in the general Domains table and matches on both package and exact name.
        /// </summary>
        public int? GetExistingDomainId(int packageId, string domain)
        {
            return new SqlCommandBuilder()
               .AddObject(new { DomainName = domain, PackageId = packageId })
               .GetCommand("SELECT DomainId FROM Domains WHERE PackageId=@packageId AND DomainName=@domainName")
               .First<int?>();
        }

        /// <summary>
        /// Reaches the setting through the package's owning user, so every package of that user
        /// reads the same value.
        /// </summary>
        public string GetUserSettingsValueByPackageId(int packageId, string settingName, string propertyName)
        {
            return new SqlCommandBuilder()
                .AddObject(new { PackageId = packageId, SettingName = settingName, PropertyName = propertyName })
                .GetCommand(@"SELECT us.PropertyValue
FROM Packages p
JOIN UserSettings us ON us.UserID = p.UserID
WHERE p.PackageID = @packageId AND us.SettingsName = @settingName AND us.PropertyName = @propertyName")
                .ExecuteScalar<string>();
        }
    }
}
