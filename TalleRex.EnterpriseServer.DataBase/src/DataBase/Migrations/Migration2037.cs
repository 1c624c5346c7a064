/*
 * Recreates MarkDeviceAsDeleted, which sets a Device row's Deleted flag unless the flag already
 * holds the requested value.
 */
using FluentMigrator;
using Migration = FluentMigrator.Migration;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2037, "RemoveDevice fix")]
    public class Migration2037 : Migration
    {
        public override void Up()
        {
            // ISNULL maps NULL to 0 on both sides, so a row with Deleted NULL that is asked for
            // @Deleted = 0 is left unwritten.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'MarkDeviceAsDeleted')
DROP PROCEDURE MarkDeviceAsDeleted
GO
CREATE PROCEDURE [dbo].[MarkDeviceAsDeleted]
(
	@Id int,
	@Deleted bit
)
AS
    IF EXISTS(SELECT ID FROM Device WITH (NOLOCK) WHERE ID=@Id and ISNULL(Deleted, 0)=ISNULL(@Deleted, 0))
    BEGIN
        RETURN;
    END
	UPDATE Device 
	SET [Deleted] = @Deleted
	WHERE ID = @Id
GO
");
        }

        public override void Down()
        {
        }
    }
}
