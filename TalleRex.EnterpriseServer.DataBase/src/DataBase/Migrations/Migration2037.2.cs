/*
 * Redefines MarkDeviceAsDeleted so that setting a device's Deleted flag to the value it already
 * has does nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2037, "RemoveDevice fix")]
    public class Migration2037 : Migration
    {
        public override void Up()
        {
            // ISNULL turns a null stored flag or a null argument into 0 on both sides. So null and
            // 0 count as equal, and the procedure returns before the UPDATE.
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
            throw new System.NotSupportedException();
        }
    }
}
