/*
 * Stores and reads GSM site records in the BelnetiaSites table, each tied to a hosting package,
 * and finds a service in the "Belnetia" resource group. Every method builds its command with
 * SqlCommandBuilder from an anonymous object whose property values are bound to the statement, as
 * the name property is bound to @name below. Most calls run against the connection string on their
 * own, while DeleteSite opens one connection and runs its two deletes inside a single transaction.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using TalleRex.Providers.Belnetia;

namespace TalleRex.EnterpriseServer
{
    public class BelnetiaDataProvider : DataProviderBase<BelnetiaDataProvider>
    {
        /// <summary>
        /// Returns null when no service belongs to the "Belnetia" resource group. TOP 1 without
        /// ORDER BY gives no fixed choice when several exist.
        /// </summary>
        public int? GetFirstServiceId()
        {
            string sql = @"SELECT TOP 1 ServiceID
                        FROM Services
                        JOIN Providers ON Providers.ProviderID = Services.ProviderID
                        JOIN ResourceGroups ON ResourceGroups.GroupID = Providers.GroupID
                        WHERE ResourceGroups.GroupName = @name";

            return new SqlCommandBuilder()
                .AddObject(new { name = "Belnetia" })
                .GetCommand(sql)
                .ExecuteScalar<int?>(ConnectionString);
        }
        /// <summary>
        /// Inserts one row built from the package id and the site's SiteId and SiteName, and
        /// returns the identity value that this insert generated, read back through
        /// SelectScopeIdentity.
        /// </summary>
        public int AddSite(int packageId, GsmSite site)
        {
            return new SqlCommandBuilder()
                .AddObject(new
                {
                    PackageId = packageId,
                    SiteId = site.SiteId,
                    SiteName = site.SiteName
                }).GetInsertCommand("BelnetiaSites")
                .SelectScopeIdentity()
                .ExecuteScalar<int>(ConnectionString);
        }

        /// <summary>
        /// Sets SiteName on the row whose PackageId and SiteId match; the affected-row count is
        /// discarded, so when no row matches nothing changes and no error is reported.
        /// </summary>
        public void UpdateSite(int packageId, GsmSite site)
        {
            new SqlCommandBuilder()
                .AddObject(new
                {
                    PackageId = packageId,
                    SiteId = site.SiteId,
                    SiteName = site.SiteName
                })
                .GetUpdateCommand("BelnetiaSites", "PackageId", "SiteId")
                .ExecuteNonQuery(ConnectionString);
        }

        public void DeleteSite(int packageId, string siteId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                // Both deletes share this transaction, so they commit together; if either one
                // throws before Commit, disposing the uncommitted transaction rolls back the first
                // delete as well.
                using (var tran = conn.BeginTransaction())
                {
                    // Agent setting values are stored encrypted, so the key is opened first to let
                    // each value be decrypted and compared with the site id, then closed. Only
                    // rows under the 'SetupBelnetiaSiteId' key in this package are removed.
                    new SqlCommandBuilder()
                    .AddObject(new
                    {
                        PackageId = packageId,
                        SiteId = siteId
                    })
                    .GetCommand(@"
exec dbo.OpenCYNEDEXKey;
DELETE wasv
FROM WinAgentSettingsValues wasv
JOIN WinAgentSettingsKeys wask ON wask.Id= wasv.KeyId
JOIN WinAgentSettings was ON was.Id = wasv.SettingId
JOIN ServiceItems si ON si.ItemID = was.ItemId
WHERE wask.Name='SetupBelnetiaSiteId' AND dbo.CYNEDEXDecryptBigString(wasv.Value)=@siteId AND si.PackageID=@packageId
exec dbo.CloseCYNEDEXKey;
")
                    .ExecuteNonQuery(tran);

                    // Removes the site row itself, matched on both the package id and the site id.
                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            PackageId = packageId,
                            SiteId = siteId
                        })
                        .GetDeleteCommand("BelnetiaSites", "PackageId", "SiteId")
                        .ExecuteNonQuery(tran);
                    tran.Commit();
                }
            }
            
        }
        /// <summary>
        /// Returns true when at least one BelnetiaSites row has both this package id and this site
        /// id.
        /// </summary>
        public bool CheckSiteExist(int packageId, string siteId)
        {
            return new SqlCommandBuilder()
                .AddObject(new
                {
                    PackageId = packageId,
                    SiteId = siteId
                })
                .GetSelectCommand("BelnetiaSites")
                .Any(ConnectionString);
        }
        public List<GsmSite> GetSites(int packageId)
        {
            return new SqlCommandBuilder()
                .AddObject(new
                {
                    PackageId = packageId
                })
                .GetSelectCommand("BelnetiaSites")
                .All<GsmSite>(ConnectionString);
        }

        /// <summary>
        /// Unlike the overload above, this applies no filter and returns the sites of every
        /// package.
        /// </summary>
        public List<GsmSite> GetSites()
        {
            return new SqlCommandBuilder()
                .GetSelectCommand("BelnetiaSites")
                .All<GsmSite>(ConnectionString);
        }

    }
}
