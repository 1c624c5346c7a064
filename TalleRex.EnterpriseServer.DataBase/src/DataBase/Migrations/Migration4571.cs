namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    using FluentMigrator;

    /// <summary>
    /// [Remoting] Password and network issue on CloudServer for WebSites 
    /// FIX: PeerId 507 was incorrectly recorded as deleted; removes it from DeletedPeers.
    /// </summary>
    [Migration(4571, "[#12962] Remove incorrectly marked deleted peer with PeerId 507")]
    public class Migration4571 : Migration
    {
        /// <summary>
        /// Removing the DeletedPeers row is all this migration does; deleting a row that is absent
        /// affects zero rows, so a rerun is harmless.
        /// </summary>
        public override void Up()
        {
            this.Execute.Sql(@"DELETE FROM DeletedPeers WHERE PeerId = 507;");
        }

        /// <summary>
        /// Down is empty, so the row is not restored on rollback.
        /// </summary>
        public override void Down()
        {
        }
    }
}
