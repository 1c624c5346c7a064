/*
 * Redefines three procedures that fetch an item by id. Each returns one row per matching tag, or
 * one row with NULL tag columns when the item has none, because TaggedItems is left-joined with
 * its LinkedItemType test in the ON clause. The inner join to UsersDecrypted drops the item
 * entirely if its UserId has no user row.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3043, "#2680: Documentation: details error")]
	public class Migration3043 : Migration
	{
		public override void Up()
		{
			// The password and certificate procedures run between OpenCYNEDEXKey and
			// CloseCYNEDEXKey and pass text columns through CYNEDEXDecryptString. ISNULL returns
			// the stored value whenever that call gives NULL. The note procedure uses neither and
			// returns Note as stored. ALTER PROCEDURE requires each procedure to exist already.
			Execute.Sql(
@"ALTER PROCEDURE [dbo].[GetPasswordById]	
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
	 ON n.ID = ti.LinkedItemId and ti.LinkedItemType=2
	 INNER JOIN UsersDecrypted U 
	 ON U.UserID = n.UserId
	 WHERE n.ID = @Id
	 exec dbo.CloseCYNEDEXKey;
END
GO

ALTER PROCEDURE [dbo].[GetCertificateById]	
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
	 ISNULL(dbo.CYNEDEXDecryptString(PasswordName), PasswordName) as PasswordName,
	 n.Expires,
	 N.Subject,
	 N.SubjectAlternativeNames
	 FROM [dbo].[Certificates] n
	 LEFT OUTER JOIN [dbo].[TaggedItems] ti
	 ON n.ID = ti.LinkedItemId and ti.LinkedItemType=5
	 INNER JOIN UsersDecrypted U 
	 ON U.UserID = n.UserId
	 WHERE n.ID = @Id
	 exec dbo.CloseCYNEDEXKey;
END
GO

ALTER PROCEDURE [dbo].[GetNoteById]	
(
	@Id int
)
AS
BEGIN
 	 SELECT
	 n.ID,
	 n.CreatedDate,
	 n.IsPrivate,
	 n.Note,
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
	 N.UpdatedBy
	 FROM [dbo].[Notes] n
	 LEFT OUTER JOIN [dbo].[TaggedItems] ti
	 ON n.ID = ti.LinkedItemId and ti.LinkedItemType=1
	 INNER JOIN UsersDecrypted U 
	 ON U.UserID = n.UserId
	 WHERE n.ID = @Id
END
GO
");
		}
		/// <summary>
		/// Down is empty, so the altered procedures stay as redefined.
		/// </summary>
		public override void Down()
		{
		}
	}
}
