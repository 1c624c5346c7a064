/*
 * Redefines GetPasswordById so it returns one password entry with its tags and owner name,
 * decrypting Description, ObjectName and Version under the opened CYNEDEX key.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2186, "password log fix")]
    public class Migration2186 : Migration
    {
        public override void Up()
        {
            // ISNULL falls back to the stored text when decryption yields NULL. The left join
            // keeps entries that have no tags and gives one row per tag where LinkedItemType is 2.
            // The inner join drops entries whose UserId matches no user.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetPasswordById]	
(
	@Id int
)
AS
BEGIN
	exec dbo.OpenCYNEDEXKey;
 	 SELECT
	 n.ID,
	 n.CreatedDate,
	 n.IsPrivate,
	 ISNULL(dbo.CYNEDEXDecryptString(n.Description), n.Description) as Description,
	 n.UserId,
	 n.UpdatedDate,
	 ti.ID as 'TaggedItemId',
	 ti.LinkedItemId,
	 ti.LinkedItemType as 'LinkedItemTypeInt',
	 ti.TagType as 'TagTypeInt',
	 ti.TagTypeId,
	 ti.TagTypeName,
	 U.username,
	 N.CreatedBy,
	 N.UpdatedBy,
	 ISNULL(dbo.CYNEDEXDecryptString(ObjectName), ObjectName) as ObjectName,
	 ISNULL(dbo.CYNEDEXDecryptString(Version), Version) as Version
	 FROM [dbo].[Passwords] n
	 LEFT OUTER JOIN [dbo].[TaggedItems] ti
	 ON n.ID = ti.LinkedItemId AND ti.LinkedItemType = 2
	 INNER JOIN UsersDecrypted U 
	 ON U.UserID = n.UserId
	 WHERE n.ID = @Id
	 exec dbo.CloseCYNEDEXKey;
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
