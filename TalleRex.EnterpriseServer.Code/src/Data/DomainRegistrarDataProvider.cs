/*
 * Stores and reads domain-registrar data for hosting packages: it links a package to its registrar
 * service and owning user, keeps shopper ids per user and service, and reads and writes registered
 * domain rows scoped by package. It also syncs the top-level-domain policy table and reads add-on
 * plan quotas named 'DomainRegistrar.TopLevelDomains'. Each top-level domain gets a power-of-two
 * flag in SetPolicyTopLevelDomains, and GetEcProductId matches that flag against a plan's quota
 * value used as a bitmask. Queries go through SqlCommandBuilder, where the property names of the
 * anonymous objects act as parameter names and, for the table helpers, as column names.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using TalleRex.Providers.Base.DomainRegistrar;
using TalleRex.EnterpriseServer.Base.DomainRegistrar;
using TalleRex.Providers.Base.DomainRegistrar.Godaddy;

namespace TalleRex.EnterpriseServer.Code.Data
{
	public class DomainRegistrarDataProvider : DataProviderBase
	{
		public DomainRegistrarDataProvider(IConfiguration configuration) : base(configuration)
		{
		}

		/// <summary>
		/// Returns the registrar service for the package's server. The first branch covers physical
		/// servers (VirtualServer=0), where the service sits directly on the server. The second
		/// covers virtual servers, whose services are reached through VirtualServices. The union
		/// has at most two rows, and ORDER BY puts the lower ServiceID first, which is the value
		/// read. The optional transaction lets callers run it inside their own unit of work.
		/// </summary>
		public int? GetPackageServiceId(int packageId, SqlTransaction trans = null)
		{
			return new SqlCommandBuilder()
					.AddObject(new
					{
						name = "DomainRegistrar",
						packageId = packageId
					})
					.GetCommand(
						"SELECT TOP 1 Services.ServiceID\r\n" +
						"FROM Services\r\n" +
						"JOIN Packages ON Packages.ServerID = Services.ServerID\r\n" +
						"JOIN Servers ON Servers.ServerID = Services.ServerID\r\n" +
						"JOIN Providers ON Providers.ProviderID = Services.ProviderID\r\n" +
						"JOIN ResourceGroups ON ResourceGroups.GroupID = Providers.GroupID\r\n" +
						"WHERE ResourceGroups.GroupName=@name AND Packages.PackageID=@packageId AND Servers.VirtualServer=0\r\n" +
						"UNION SELECT TOP 1 Services.ServiceID \r\n" +
						"FROM Packages \r\n" +
						"JOIN Servers ON Servers.ServerID = Packages.ServerID\r\n" +
						"JOIN VirtualServices ON VirtualServices.ServerID=Servers.ServerID\r\n" +
						"JOIN Services ON Services.ServiceID = VirtualServices.ServiceID\r\n" +
						"JOIN Providers ON Providers.ProviderID = Services.ProviderID\r\n" +
						"JOIN ResourceGroups ON ResourceGroups.GroupID = Providers.GroupID\r\n" +
						"WHERE ResourceGroups.GroupName=@name AND Packages.PackageID=@packageId AND Servers.VirtualServer=1\r\n" +
						"ORDER BY ServiceID")
					.ExecuteScalar<int?>(ConnectionString, trans);
		}

		public string GetShopperId(int packageId)
		{
			var serviceId = GetPackageServiceId(packageId);
			return new SqlCommandBuilder()
					.AddObject(new
					{
						UserId = GetPackageUserId(packageId),
						ServiceId = serviceId
					})
					.GetCommand("SELECT ShopperId FROM DomainRegistrarShoppers WHERE UserId=@userId AND serviceId=@serviceId")
					.ExecuteScalar<string>(ConnectionString);
		}

		/// <summary>
		/// Package owner lookup used to key shopper rows. The optional transaction lets it join a
		/// caller's transaction.
		/// </summary>
		public int GetPackageUserId(int packageId, SqlTransaction trans = null)
		{
			return new SqlCommandBuilder()
					.AddObject(new
					{
						packageId = packageId
					})
					.GetCommand("SELECT UserId FROM Packages WHERE PackageId=@packageId")
					.ExecuteScalar<int>(ConnectionString, trans);
		}

		/// <summary>
		/// Inserts a row with the same (UserId, ServiceId) key that GetShopperId reads back,
		/// deriving both from the package in the same way.
		/// </summary>
		public void SetShopperId(int packageId, string shopperId)
		{
			var serviceId = GetPackageServiceId(packageId);
			new SqlCommandBuilder()
				.AddObject(new
				{
					UserId = GetPackageUserId(packageId),
					ServiceId = serviceId,
					ShopperId = shopperId
				})
				.GetInsertCommand("DomainRegistrarShoppers")
				.ExecuteNonQuery(ConnectionString);
		}

		/// <summary>
		/// Inserts a domain row and returns its new Id through the scope identity selected after
		/// the insert. The contact is added as a named group "Contact" next to the flat columns.
		/// Protection always starts false. cynedexDomainId links the row to a Domains row, which
		/// UpdateDomain later keeps in step.
		/// </summary>
		public int CreateDomain(int packageId, Contact contact, bool autoRenew, int periodYears, bool privacy, string domain, string orderId, int subscriptionId, int cynedexDomainId)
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
					Protection = false,
					SubscriptionId = subscriptionId,
					CynedexDomainId = cynedexDomainId
				})
			.GetInsertCommand("DomainRegistrarDomains")
			.SelectScopeIdentity(SqlDbType.Int)
			.ExecuteScalar<int>(ConnectionString);
		}

		/// <summary>
		/// Deletes the row and runs act inside one transaction scope, so commit happens only after
		/// act returns. If act throws, the transaction is disposed uncommitted and the delete rolls
		/// back. act itself gets no access to the transaction. Filtering on both PackageId and Id
		/// keeps one package from deleting another's domain.
		/// </summary>
		public void DeleteDomain(int packageId, int id, Action act)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				conn.Open();
				using (var trans = conn.BeginTransaction())
				{
					new SqlCommandBuilder()
						.AddObject(new { PackageId = packageId, Id = id })
						.GetDeleteCommand("DomainRegistrarDomains")
						.ExecuteNonQuery(trans);
					act.Invoke();
					trans.Commit();
				}
			}
		}

		/// <summary>
		/// Returns every registrar domain of the package. Unlike the single-row getters, it adds no
		/// NameServers mapping callback.
		/// </summary>
		public List<DomainRegistrarDomain> GetDomains(int packageId)
		{
			return new SqlCommandBuilder()
				.AddObject(new {
					PackageId = packageId
				})
				.GetSelectCommand("DomainRegistrarDomains")
				.All<DomainRegistrarDomain>(ConnectionString);
		}

		/// <summary>
		/// Needs both package and id to match.
		/// </summary>
		public DomainRegistrarDomain GetDomain(int packageId, int id)
		{
			return new SqlCommandBuilder()
				.AddObject(new
				{
					PackageId = packageId,
					Id = id
				})
				.GetSelectCommand("DomainRegistrarDomains")
				.First<DomainRegistrarDomain>(ConnectionString, null, (cmd, rdr, result) => 
				{
					// NameServers is stored as one comma-joined string, the form UpdateDomain
					// writes. An empty, blank or NULL column gives an empty array, since
					// DBNull.ToString() is empty. For example, "ns1.a.com,ns2.a.com" gives two
					// entries.
					result.NameServers = rdr["NameServers"].ToString().Trim().Length == 0 ? new string[0] : rdr["NameServers"].ToString().Split(',');
				});
		}

		/// <summary>
		/// Looks the row up by the linked Domains id alone, with no package filter.
		/// </summary>
		public DomainRegistrarDomain GetDomainByCynedexDomainId(int cynedexDomainId)
		{
			return new SqlCommandBuilder()
				.AddObject(new
				{
					CynedexDomainId = cynedexDomainId,
				})
				.GetSelectCommand("DomainRegistrarDomains")
				.First<DomainRegistrarDomain>(ConnectionString, null, (cmd, rdr, result) =>
				{
					result.NameServers = rdr["NameServers"].ToString().Trim().Length == 0 ? new string[0] : rdr["NameServers"].ToString().Split(',');
				});
		}

		/// <summary>
		/// Name lookup within one package; UpdateDomain uses it to find the row Id.
		/// </summary>
		public DomainRegistrarDomain GetDomainByName(int packageId, string name)
		{
			return new SqlCommandBuilder()
				.AddObject(new
				{
					PackageId = packageId,
					Name = name
				})
				.GetSelectCommand("DomainRegistrarDomains")
				.First<DomainRegistrarDomain>(ConnectionString, null, (cmd, rdr, result) =>
				{
					result.NameServers = rdr["NameServers"].ToString().Trim().Length == 0 ? new string[0] : rdr["NameServers"].ToString().Split(',');
				});
		}

		/// <summary>
		/// Id and PackageId are the key columns of the WHERE clause, so a row only changes when it
		/// belongs to the package. The contact fields form the SET list.
		/// </summary>
		public void UpdateDomainContact(int packageId, int id, Contact contact)
		{
			new SqlCommandBuilder()
				.AddObject(new
				{
					PackageId = packageId,
					Id = id
				})
				.AddObject("Contact", contact)
				.GetUpdateCommand("DomainRegistrarDomains", "Id", "PackageId")
				.ExecuteNonQuery(ConnectionString);
		}

		/// <summary>
		/// Stores the privacy order id on the domain, keyed by Id and PackageId as in
		/// UpdateDomainContact.
		/// </summary>
		public void SetDomainPrivacyOrder(int packageId, int domainId, string orderid)
		{
			new SqlCommandBuilder()
				.AddObject(new
				{
					PackageId = packageId,
					Id = domainId
				})
				.AddObject(new
				{
					PrivacyOrderId = orderid
				})
				.GetUpdateCommand("DomainRegistrarDomains", "Id", "PackageId")
				.ExecuteNonQuery(ConnectionString);
		}

		/// <summary>
		/// Sets only the DnsRefreshed column, under the same Id plus PackageId key.
		/// </summary>
		public void UpdateDomainDnsRefreshed(int packageId, int domainId, bool value)
		{
			new SqlCommandBuilder()
				.AddObject(new
				{
					PackageId = packageId,
					Id = domainId
				})
                .AddObject(new
				{
                    DnsRefreshed = value
                })
				.GetUpdateCommand("DomainRegistrarDomains", "Id", "PackageId")
				.ExecuteNonQuery(ConnectionString);
		}
		/// <summary>
		/// Copies registrar state onto the stored row, which it finds by package and name because
		/// the incoming domain carries no local Id. The update keys on Id only, which the lookup
		/// has already scoped to the package. ShopperId is cleared to null. Name servers are
		/// comma-joined, the format the getters split.
		/// </summary>
		public void UpdateDomain(int packageId, RegistredDomain domain)
		{
			var old = GetDomainByName(packageId, domain.Name);
			new SqlCommandBuilder()
				.AddObject(new
				{
					PackageId = packageId,
					DomainId = domain.DomainId,
					Name = domain.Name,
					Status = domain.Status,
					ExpirationDate = domain.Expires,
					ExpirationProtected = domain.ExpirationProtected,
					OnHold = domain.HoldRegistrar,
					Locked = domain.Locked,
					Privacy = domain.Privacy,
					AutoRenew = domain.RenewAuto,
					Renewable = domain.Renewable,
					RenewDeadline = domain.RenewDeadline,
					TransferProtected = domain.TransferProtected,
					CreatedAt = domain.CreatedAt,
					ShopperId = (string)null,
					NameServers = string.Join(",", domain.NameServers),
					Active = domain.Active,
					Id = old.Id
				})
				.GetUpdateCommand("DomainRegistrarDomains", "Id")
				.ExecuteNonQuery(ConnectionString);
			// When the row is linked to a Domains entry, its ExpirationDate is mirrored there so
			// both tables show the same expiry.
			if (old.CynedexDomainId != null)
			{
				new SqlCommandBuilder()
					.AddObject(new { DomainId = old.CynedexDomainId, ExpirationDate = domain.Expires })
					.GetUpdateCommand("Domains", "DomainID")
					.ExecuteNonQuery(ConnectionString);
			}

		}

		/// <summary>
		/// Reverse of the link set in CreateDomain: the registrar row Id for a Domains id, or no
		/// value when none is linked.
		/// </summary>
		public int? GetRegistredDomainIdByCynedexDomainId(int id)
		{
			return new SqlCommandBuilder()
				.AddObject(new
				{
					Id = id
				})
				.GetCommand($"SELECT Id FROM DomainRegistrarDomains WHERE CynedexDomainId=@id")
				.ExecuteScalar<int?>(ConnectionString);
		}

		/// <summary>
		/// All registrar domains sharing one subscription, across packages.
		/// </summary>
		public IEnumerable<DomainRegistrarDomain> GetRegistredDomainBySubscriptionId(int id)
		{
			return new SqlCommandBuilder()
				.AddObject(new
				{
					SubscriptionId = id
				})
				.GetSelectCommand("DomainRegistrarDomains")
				.All<DomainRegistrarDomain>(ConnectionString);
		}

		/// <summary>
		/// A name counts as taken if it appears in Domains.DomainName or
		/// DomainRegistrarDomains.Name in any package. The || skips the second query when the first
		/// already finds it.
		/// </summary>
		public bool DomainExists(string domain)
		{
			var exists = new SqlCommandBuilder().AddObject(new { DomainName = domain }).GetSelectCommand("Domains").Any(ConnectionString) ||
				new SqlCommandBuilder().AddObject(new { Name = domain }).GetSelectCommand("DomainRegistrarDomains").Any(ConnectionString);

			return exists;
		}

		/// <summary>
		/// DomainId of the package's Domains row with this name.
		/// </summary>
		public int? GetExistingDomainId(int packageId, string domain)
		{
			return new SqlCommandBuilder()
			.AddObject(new
			{
				Domain = domain,
				PackageId = packageId
			})
			.GetCommand($"SELECT DomainId FROM Domains WHERE PackageId=@packageId AND DomainName=@domain")
			.First<int?>(ConnectionString);
		}

		/// <summary>
		/// Reads one property of a named user setting belonging to the package's owner.
		/// </summary>
		public string GetUserSettingsValueByPackageId(int packageId, string settingName, string propertyName)
		{
			return new SqlCommandBuilder()
				.AddObject(new
				{
					PackageId = packageId,
					SettingName = settingName,
					PropertyName = propertyName
				})
				.GetCommand($"SELECT us.PropertyValue\r\n" +
							$"FROM Packages p\r\n" +
							$"JOIN UserSettings us ON us.UserID = p.UserID\r\n" +
							$"WHERE p.PackageID = @packageId AND us.SettingsName = @settingName AND us.PropertyName = @propertyName")
				.ExecuteScalar<string>(ConnectionString);
		}

		/// <summary>
		/// Brings DomainRegistrarTopLevelDomains in line with the given list, inside a
		/// RepeatableRead transaction that commits only after all three passes. If a pass fails,
		/// the transaction is disposed uncommitted. Rows are soft-deleted through DeletedAt rather
		/// than removed, so their flags stay reserved.
		/// </summary>
		public void SetPolicyTopLevelDomains(PolicyTopLevelDoman[] domains)
		{
			using (var u = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead))
			{
				var connection = u.Connection;
				using (var trans = u.Transaction)
				{
					var dbDomains = new SqlCommandBuilder()
						.GetSelectCommand("DomainRegistrarTopLevelDomains")
						.All<PolicyTopLevelDoman>(ConnectionString, null, null);
					// ToDictionary throws on duplicate names, so the input names must be unique.
					// Matching is case-sensitive.
					var domainsDic = domains.ToDictionary(o => o.Name, o => o.ProductId);
					// Restores listed names that were soft-deleted or whose product changed. It
					// clears DeletedAt and writes the new ProductId, keeping the original flag.
					foreach (var d in dbDomains.Where(o => domainsDic.ContainsKey(o.Name) && (o.DeletedAt != null || o.ProductId != domainsDic[o.Name])))
					{
						new SqlCommandBuilder()
							.AddObject(new
							{
								DeletedAt = (DateTime?)null,
								Id = d.Id,
								ProductId = domainsDic[d.Name]
							})
						.GetUpdateCommand("DomainRegistrarTopLevelDomains", "Id")
						.ExecuteNonQuery(trans);
					}
					// Soft-deletes active rows whose name is no longer listed.
					foreach (var d in dbDomains.Where(o => o.DeletedAt == null && !domainsDic.ContainsKey(o.Name)))
					{
						new SqlCommandBuilder()
							.AddObject(new
							{
								DeletedAt = DateTime.Now,
								Id = d.Id
							})
						.GetUpdateCommand("DomainRegistrarTopLevelDomains", "Id")
						.ExecuteNonQuery(trans);
					}
					// A new flag starts at double the highest flag ever given out, deleted rows
					// included, so a bit is never reused. An empty table starts at 1. For example,
					// existing flags 1, 2 and 4 give new names 8, then 16.
					var flag = dbDomains.Any() ? dbDomains.Max(o => o.Flag) * 2 : 1;
					foreach (var d in domainsDic.Keys.Where(o => dbDomains.All(o1 => o1.Name != o)))
					{
						new SqlCommandBuilder()
							.AddObject(new
							{
								Name = d,
								Flag = flag,
								ProductId = domainsDic[d]
							})
						.GetInsertCommand("DomainRegistrarTopLevelDomains")
						.ExecuteNonQuery(trans);
						flag = flag * 2;
					}
					trans.Commit();
				}
			}
		}

		/// <summary>
		/// Loads every row and drops soft-deleted ones in memory.
		/// </summary>
		public List<PolicyTopLevelDoman> GetPolicyTopLevelDomains()
		{
			return new SqlCommandBuilder()
				.GetSelectCommand("DomainRegistrarTopLevelDomains")
				.All<PolicyTopLevelDoman>(ConnectionString, null, null)
				.Where(o => o.DeletedAt == null)
				.ToList();
		}

		private string GetEcProductSubquery(string packageParameter)
		{
			return $"SELECT DISTINCT p.PlanId\r\n" +
						$"FROM EcProductPrices p\r\n" +
						$"JOIN Packages package ON package.PackageID={packageParameter}\r\n" +
						$"LEFT JOIN (SELECT * FROM EcSubscriptions\r\n" +
						$"WHERE PackageAddonID is null\r\n" +
						$"	and ArchivedAt is null \r\n" +
						$"	and CanceledAt is null) s ON s.PackageId = package.PackageID\r\n" +
						$"LEFT JOIN EcProducts pr ON pr.PlanId =package.PlanID\r\n" +
						$"WHERE\r\n" +
						$"	(s.PackageId IS NULL AND pr.PlanId IS NOT NULL)\r\n" +
						$"	OR (s.PackageId IS NOT NULL AND p.ParentPriceId = s.PriceId)";
		}
		/// <summary>
		/// True when a candidate plan is an add-on plan with a nonzero top-level-domain quota. The
		/// plan must be owned by the owner of the package's user, through pl.UserId = u.OwnerId.
		/// </summary>
		public bool AnyEcProduct(int packageId)
		{
			return new SqlCommandBuilder()
				.AddObject(new
				{
					packageId = packageId
				})
				.GetCommand($" SELECT \r\n" +
							$"pr.PlanId\r\n" +
							$"FROM ({GetEcProductSubquery("@packageId")}) pr\r\n" +
							$"JOIN HostingPlans pl ON pl.PlanID = pr.PlanId\r\n" +
							$"JOIN Users u ON pl.UserId=u.OwnerId\r\n" +
							$"JOIN Packages p ON p.UserId=u.UserId\r\n" +
							$"JOIN HostingPlanQuotas pq ON pq.PlanID = pl.PlanId\r\n" +
							$"JOIN Quotas q ON q.QuotaID = pq.QuotaID\r\n" +
							$"WHERE \r\n" +
							$"    p.PackageId=@packageId\r\n" +
							$"    AND pl.IsAddon=1\r\n" +
							$"	AND q.QuotaName='DomainRegistrar.TopLevelDomains'\r\n" +
							$"	AND ISNULL(pq.QuotaValue, 0) <> 0")
				.Any(ConnectionString);
		}

		/// <summary>
		/// Returns the quota bitmasks of the matching add-on plans. A null planId applies no plan
		/// filter; otherwise only that plan is returned.
		/// </summary>
		public List<int> GetEcProductTopLevelDomainsQuotaValues(int packageId, int? planId)
		{
			return new SqlCommandBuilder()
				.AddObject(new
				{
					packageId = packageId,
					planId = planId
				})
				.GetCommand($" SELECT \r\n" +
							$"pq.QuotaValue\r\n" +
							$"FROM ({GetEcProductSubquery("@packageId")}) pr\r\n" +
							$"JOIN HostingPlans pl ON pl.PlanID = pr.PlanId\r\n" +
							$"JOIN Users u ON pl.UserId=u.OwnerId\r\n" +
							$"JOIN Packages p ON p.UserId=u.UserId\r\n" +
							$"JOIN HostingPlanQuotas pq ON pq.PlanID = pl.PlanId\r\n" +
							$"JOIN Quotas q ON q.QuotaID = pq.QuotaID\r\n" +
							$"WHERE \r\n" +
							$"    p.PackageId=@packageId\r\n" +
							$"    AND pl.IsAddon=1\r\n" +
							$"    AND (@planId IS NULL OR ISNULL(@planId,-1) = pl.PlanId)\r\n" +
							$"	AND q.QuotaName='DomainRegistrar.TopLevelDomains'\r\n" +
							$"	AND ISNULL(pq.QuotaValue, 0) <> 0")
				.All<int>(ConnectionString);
		}

		/// <summary>
		/// The query already drops zero quotas, so the check only turns a missing row or DBNull
		/// into false. The unboxing cast expects QuotaValue to come back as int.
		/// </summary>
		public bool IsTopLevelDomainQuotaByPlanId(int planId)
		{
			object item = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, @"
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

			var vlaue = ((item == null || item is DBNull) ? 0 : (int)item);

			return vlaue != 0;
        }

		
        /// <summary>
        /// Same test as IsTopLevelDomainQuotaByPlanId, reaching the plan through the PackageAddons
        /// row.
        /// </summary>
        public bool IsTopLevelDomainQuotaByPackageAddonId(int packageAddonId)
        {
            object item = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, @"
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

            var vlaue = ((item == null || item is DBNull) ? 0 : (int)item);

            return vlaue != 0;
        }

        /// <summary>
        /// Finds a candidate add-on plan whose quota bitmask contains every bit of
        /// topLevelDomainFlag, one of the flags given in SetPolicyTopLevelDomains. For example,
        /// quota 13 (8+4+1) matches flag 4 because 13 &amp; 4 = 4, but not flag 2 because 13 &amp;
        /// 2 = 0. With no ordering, the first matching row is returned.
        /// </summary>
        public int GetEcProductId(int packageId, long topLevelDomainFlag)
		{
			return new SqlCommandBuilder()
				.AddObject(new
				{
					packageId = packageId,
					topLevelDomainFlag = topLevelDomainFlag
				})
				.GetCommand($" SELECT \r\n" +
							$"pr.PlanId\r\n" +
							$"FROM ({GetEcProductSubquery("@packageId")}) pr\r\n" +
							$"JOIN HostingPlans pl ON pl.PlanID = pr.PlanId\r\n" +
							$"JOIN Users u ON pl.UserId=u.OwnerId\r\n" +
							$"JOIN Packages p ON p.UserId=u.UserId\r\n" +
							$"JOIN HostingPlanQuotas pq ON pq.PlanID = pl.PlanId\r\n" +
							$"JOIN Quotas q ON q.QuotaID = pq.QuotaID\r\n" +
							$"WHERE \r\n" +
							$"    p.PackageId=@packageId\r\n" +
							$"    AND pl.IsAddon=1\r\n" +
							$"	AND q.QuotaName='DomainRegistrar.TopLevelDomains'\r\n" +
							$"	AND (ISNULL(pq.QuotaValue, 0) & @topLevelDomainFlag) = @topLevelDomainFlag")
				.First<int>(ConnectionString);
		}

		/// <summary>
		/// Lists every add-on EcProduct plan with a nonzero top-level-domain quota, with no package
		/// filter. The PlanId, Name and QuotaValue columns fill TopLevelDomainProductInfo.
		/// </summary>
		public List<TopLevelDomainProductInfo> GetAllEcProducts()
		{
			return new SqlCommandBuilder()
				.GetCommand($" SELECT \r\n" +
							$" pr.PlanId, pr.Name, pq.QuotaValue\r\n" +
							$"FROM HostingPlans pl\r\n" +
							$"JOIN HostingPlanQuotas pq ON pq.PlanID = pl.PlanId\r\n" +
							$"JOIN Quotas q ON q.QuotaID = pq.QuotaID\r\n" +
							$"JOIN EcProducts pr ON pr.PlanId =pl.PlanID\r\n" +
							$"WHERE \r\n" +
							$"    pl.IsAddon=1\r\n" +
							$"	AND q.QuotaName='DomainRegistrar.TopLevelDomains'\r\n" +
							$"	AND ISNULL(pq.QuotaValue, 0) <> 0")
				.All<TopLevelDomainProductInfo>(ConnectionString);
		}

		/// <summary>
		/// Resolves a quota name to its QuotaID.
		/// </summary>
		public int GetQuotaIdByName(string quotaName)
		{
			return new SqlCommandBuilder()
				.AddObject(new
				{
					QuotaName = quotaName
				})
				.GetCommand("SELECT QuotaID FROM Quotas WHERE QuotaName=@quotaName")
				.ExecuteScalar<int>(ConnectionString);
		}
	}
}
