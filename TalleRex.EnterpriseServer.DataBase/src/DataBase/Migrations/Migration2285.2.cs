/*
 * Adds a nullable PasswordName column to Certificates when it is missing, and redefines
 * GetCertificateById to return it.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2285, "Feature 2117: Documentation: save passwords in certs")]
    public class Migration2285 : Migration
    {
        public override void Up()
        {
            // PasswordName goes through CYNEDEXDecryptString like ObjectName, and ISNULL returns
            // the stored text whenever decryption yields NULL. The LEFT OUTER JOIN yields one row
            // for each linked TaggedItems row. When none exist, it yields a single row with NULL
            // tag columns.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'PasswordName' AND [object_id] = OBJECT_ID(N'Certificates'))
	BEGIN
		ALTER TABLE [dbo].[Certificates] ADD [PasswordName] nvarchar(512) NULL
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
	 n.Expires
	 FROM [dbo].[Certificates] n
	 LEFT OUTER JOIN [dbo].[TaggedItems] ti
	 ON n.ID = ti.LinkedItemId
	 INNER JOIN UsersDecrypted U 
	 ON U.UserID = n.UserId
	 WHERE n.ID = @Id
	 exec dbo.CloseCYNEDEXKey;
END
GO
");
        }

        /// <summary>
        /// Down always throws, so this version cannot be rolled back.
        /// </summary>
        public override void Down()
        {
			throw new NotSupportedException();
        }
	}
}
