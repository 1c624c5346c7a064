using TalleRex.Core.Common.Providers.Base.Belnetia;
using Microsoft.ApplicationBlocks.Data;
using TalleRex.CoreEnterpriseServer;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Represents a data provider implementation for handling Belnetia-related operations.
    /// </summary>
    public class BelnetiaDataProvider : DataProviderBase<BelnetiaDataProvider>
    {
        /// <summary>
        /// Gets the ID of the first service associated with Belnetia.
        /// </summary>
        /// <returns>
        /// The ID of the first service associated with Belnetia, or null if no service is found.
        /// </returns>
        public int? GetFirstServiceId()
        {
            // Finds the first service whose provider belongs to the "Belnetia" resource group.
            // There is no ORDER BY, so with several matches the one returned is not fixed. Returns
            // null when none match.
            return new SqlCommandBuilder()
                .AddObject(new { name = "Belnetia" })
                .GetCommand(@"SELECT TOP 1 ServiceID
                        FROM Services
                        JOIN Providers ON Providers.ProviderID = Services.ProviderID
                        JOIN ResourceGroups ON ResourceGroups.GroupID = Providers.GroupID
                        WHERE ResourceGroups.GroupName = @name"
                )
                .ExecuteScalar<int?>(ConnectionString);
        }

        /// <summary>
        /// Adds a site to the Belnetia database.
        /// </summary>
        /// <param name="packageId">The package ID of the site.</param>
        /// <param name="site">The GsmSite object representing the site to be added.</param>
        /// <returns>The ID of the newly added site.</returns>
        public int AddSite(int packageId, GsmSite site)
        {
            // Returns the identity of the new BelnetiaSites row, not the SiteId given by the
            // caller.
            return new SqlCommandBuilder()
                .AddObject(new { packageId, site.SiteId, site.SiteName })
                .GetInsertCommand("BelnetiaSites")
                .SelectScopeIdentity(SqlDbType.Int)
                .ExecuteScalar<int>(ConnectionString);
        }

        /// <summary>
        /// Updates a site in the Belnetia database.
        /// </summary>
        /// <param name="packageId">The package ID of the site.</param>
        /// <param name="site">The updated GsmSite object.</param>
        public void UpdateSite(int packageId, GsmSite site)
        {
            // The row is found by package ID together with SiteId, so only the site name really
            // changes.
            new SqlCommandBuilder()
                .AddObject(new { packageId, site.SiteId, site.SiteName })
                .GetUpdateCommand("BelnetiaSites", "PackageId", nameof(site.SiteId))
                .ExecuteNonQuery(ConnectionString);
        }

        /// <summary>
        /// Deletes a site from the database and associated agent settings.
        /// </summary>
        /// <param name="packageId">The ID of the package that the site belongs to.</param>
        /// <param name="siteId">The ID of the site to be deleted.</param>
        public void DeleteSite(int packageId, string siteId)
        {
            // Agent settings that reference the site are removed along with it, in one
            // transaction, so neither delete takes effect without the other.
            using (var sqlConnection = new SqlConnection(ConnectionString))
            {
                sqlConnection.Open();

                using (var trans = sqlConnection.BeginTransaction())
                {
                    // The stored site IDs are encrypted, so each value is decrypted to compare it
                    // with siteId. Only the agent settings of the given package are removed.
                    new SqlCommandBuilder()
                        .AddObject(new { packageId, siteId })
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
                        .ExecuteNonQuery(trans);

                    new SqlCommandBuilder()
                        .AddObject(new { packageId, siteId })
                        .GetDeleteCommand("BelnetiaSites", "PackageId", "SiteId")
                        .ExecuteNonQuery(trans);

                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Checks whether a site exists in the database.
        /// </summary>
        /// <param name="packageId">The ID of the package.</param>
        /// <param name="siteId">The ID of the site.</param>
        /// <returns>True if the site exists, false otherwise.</returns>
        public bool CheckSiteExist(int packageId, string siteId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { packageId, siteId })
                .GetSelectCommand("BelnetiaSites")
                .Any(ConnectionString);
        }
        
        /// <summary>
        /// Retrieves a list of GsmSite objects based on the provided package id.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <returns>A list of GsmSite objects.</returns>
        public List<GsmSite> GetSites(int packageId)
        {
            // Returns an empty list when the package has no sites.
            return new SqlCommandBuilder()
                .AddObject(new { packageId })
                .GetSelectCommand("BelnetiaSites")
                .All<GsmSite>(ConnectionString);
        }

        /// <summary>
        /// Retrieves a list of GsmSite objects from the Belnetia database.
        /// </summary>
        /// <returns>A list of GsmSite objects.</returns>
        public List<GsmSite> GetSites()
        {
            return new SqlCommandBuilder()
                .GetSelectCommand("BelnetiaSites")
                .All<GsmSite>(ConnectionString);
        }
    }
}
