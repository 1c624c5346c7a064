using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The PeerSetTempPassword setting is removed from accounts that
    /// are not peers.
    /// </summary>
    [Migration(5034, "#18367: Remove the PeerSetTempPassword setting from accounts that are not peers")]
    public class Migration5034 : Migration
    {
        /// <summary>
        /// ISNULL counts a NULL IsPeer as not a peer, so those accounts lose the setting too.
        /// </summary>
        public override void Up()
        {
            Execute.Sql(@"
DELETE S
FROM [dbo].[UserSettings] AS S
INNER JOIN [dbo].[Users] AS U ON U.[UserID] = S.[UserID]
WHERE S.[SettingsName] = N'PeerSetTempPassword' AND ISNULL(U.[IsPeer], 0) = 0;
");
        }

        /// <summary>
        /// Deleted settings cannot be restored, so Down leaves the data as it is.
        /// </summary>
        public override void Down()
        {
        }
    }
}
