using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// Adds the nullable PasswordName column and has GetCertificateById return it, decrypted.
/// </summary>
[Migration(2285, "Feature 2117: Documentation: save passwords in certs")]
public class Migration2285 : Migration
{
    /// <summary>
    /// The ALTER PROCEDURE must stay in a later batch than the ALTER TABLE, because the procedure
    /// refers to PasswordName. This body replaces the one from migration 2281 and keeps Expires.
    /// ISNULL falls back to the stored text when CYNEDEXDecryptString returns null.
    /// </summary>
    public override void Up()
    {
        Execute.Sql("""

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

        """);
    }

    /// <summary>
    /// Left empty, so rolling back leaves the column and the procedure change in place.
    /// </summary>
    public override void Down()
    {
    }
}
