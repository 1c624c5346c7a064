using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// WI 15305: WebDAV Portal self-registration.
    ///
    /// Every WebDAV Portal host registers its CoreWebDAV sites so the server can call their internal
    /// admin health API and the BRILALIN-level Update Dashboard can list every portal. The host calls
    /// IENewsService.RegisterWebDavPortalInstance over the network with a shared secret that its
    /// installer writes into its own web.config as an additionalHeaders entry on the new
    /// {InternalClientPath} client; the server derives the internal URL from its own path configuration
    /// so a portal cannot steer it off the portals network.
    /// </summary>
    [Migration(4887, "WI #15305: WebDavPortalInstances - self-registration of WebDAV Portal instances for Update Dashboard")]
    public class Migration4887 : Migration
    {
        /// <summary>
        /// The unique index is on MachineName alone, so a second registration from the same machine
        /// cannot be inserted as a new row. ServicePath does not affect this.
        /// </summary>
        public override void Up()
        {
            // AccessToken, InternalUrl and RegisteredUtc are NOT NULL, so each registration must
            // supply them. MachineSid, MachineGuid and Version may be left NULL.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'WebDavPortalInstances')
BEGIN
    CREATE TABLE [dbo].[WebDavPortalInstances](
        [Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
        [MachineName] [nvarchar](128) NOT NULL,
        [ServicePath] [nvarchar](512) NOT NULL,
        [MachineSid] [nvarchar](256) NULL,
        [MachineGuid] [uniqueidentifier] NULL,
        [InternalUrl] [nvarchar](512) NOT NULL,
        [AccessToken] [nvarchar](128) NOT NULL,
        [Version] [nvarchar](64) NULL,
        [RegisteredUtc] [datetimeoffset] NOT NULL
    )

    -- One row per machine: the installer puts a single CoreWebDAV site on a machine, so a second
    -- row for the same machine could only be a leftover of a moved or reinstalled site, and would
    -- show up in the Update Dashboard as a duplicate component.
    CREATE UNIQUE NONCLUSTERED INDEX [UC_WebDavPortalInstances] ON [dbo].[WebDavPortalInstances]
    (
        [MachineName] ASC
    )
END
GO
");
        }

        /// <summary>
        /// Down is empty, so the table and its rows stay after a rollback.
        /// </summary>
        public override void Down()
        {
        }
    }
}
