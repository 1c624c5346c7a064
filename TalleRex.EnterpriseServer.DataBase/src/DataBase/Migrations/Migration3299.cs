/*
 * Creates the WebDavCache table only when no table of that name exists. The table holds binary
 * values keyed by a text id, with columns for the expiry time, a sliding window in seconds and an
 * absolute expiry.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3299, "#8580: WebDAV - remove all places of using sessions")]
    public class Migration3299 : Migration
    {
        public override void Up()
        {
            // An Id of 449 nvarchar characters takes at most 898 bytes, which stays under the SQL
            // Server limit of 900 bytes for a clustered index key.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'WebDavCache')
BEGIN
    CREATE TABLE [dbo].[WebDavCache](
        [Id] [nvarchar](449) NOT NULL,
        [Value] [varbinary](max) NOT NULL,
        [ExpiresAtTime] [datetimeoffset](7) NOT NULL,
        [SlidingExpirationInSeconds] [bigint] NULL,
        [AbsoluteExpiration] [datetimeoffset](7) NULL,
    PRIMARY KEY CLUSTERED 
    (
        [Id] ASC
    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
    ) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
