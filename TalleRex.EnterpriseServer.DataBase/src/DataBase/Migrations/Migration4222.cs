/*
 * Adds a nullable NotifyOnAccess flag to Passwords and PasswordsHistory and carries it through two
 * procedures. GetPasswordById is dropped and recreated to return the flag after an access check.
 * UpdatePassword is altered to store the flag and to copy it into the history row it writes before
 * each real change. Both procedures open the CYNEDEX key before touching encrypted columns and
 * close it afterwards.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4222, "#1409 Password - history")]
	public class Migration4222 : Migration
	{
		/// <summary>
		/// UpdatePassword writes only when the stored row and the new values differ: UNION removes
		/// duplicates, so an identical pair counts 1 and a changed pair counts 2, while a missing
		/// Id also counts 1 and changes nothing. The old row is copied into PasswordsHistory before
		/// the UPDATE, so the history keeps the values being replaced. NotifyOnAccess is outside
		/// the comparison, so a call changing only that flag writes nothing.
		/// </summary>
		public override void Up()
		{
			// Each column is added only when sys.columns lacks it, so reruns are harmless.
			// GetPasswordById raises a severity 16 error and returns before opening the key when
			// HasDocumentationAccess gives 0 for link type 2. Its SELECT returns one row per tag
			// linked to the password, or one row with NULL tag columns when there is none, and the
			// inner join to UsersDecrypted drops a password whose user has no row. ISNULL falls
			// back to the stored text whenever decryption returns NULL. SET QUOTED_IDENTIFIER OFF
			// is saved with the new procedure, so double quotes inside it mark strings.
			Execute.Sql("\r\n"
			+ "IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'NotifyOnAccess' AND [object_id] = OBJECT_ID(N'Passwords'))\r\n"
			+ "	BEGIN\r\n"
			+ "		ALTER TABLE [dbo].[Passwords] ADD NotifyOnAccess bit NULL;\r\n"
			+ "	END\r\n"
			+ "GO\r\n"
			+ "\r\n"
			+ "IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'NotifyOnAccess' AND [object_id] = OBJECT_ID(N'PasswordsHistory'))\r\n"
			+ "	BEGIN\r\n"
			+ "		ALTER TABLE [dbo].[PasswordsHistory] ADD NotifyOnAccess bit NULL;\r\n"
			+ "	END\r\n"
			+ "GO\r\n"
			+ "\r\n"
			+ "IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'NotifyOnAccess' AND [object_id] = OBJECT_ID(N'Passwords'))\r\n"
			+ "	BEGIN\r\n"
			+ "		ALTER TABLE [dbo].[Passwords] ADD NotifyOnAccess bit NULL;\r\n"
			+ "	END\r\n"
			+ "GO\r\n"
			+ "\r\n"
			+ "-- Refactoring GetPasswordById\r\n"
			+ "IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPasswordById')\r\n"
			+ "DROP PROCEDURE [dbo].[GetPasswordById]\r\n"
			+ "GO\r\n"
			+ "\r\n"
			+ "SET ANSI_NULLS ON\r\n"
			+ "GO\r\n"
			+ "\r\n"
			+ "SET QUOTED_IDENTIFIER OFF\r\n"
			+ "GO\r\n"
			+ "\r\n"
			+ "CREATE PROCEDURE [dbo].[GetPasswordById]	\r\n"
			+ "(\r\n"
			+ "	@ActorId int,\r\n"
			+ "	@Id int\r\n"
			+ ")\r\n"
			+ "AS\r\n"
			+ "BEGIN\r\n"
			+ "	DECLARE @LinkedItemTypePassword int = 2;\r\n"
			+ "	if [dbo].[HasDocumentationAccess](@ActorId, @LinkedItemTypePassword, @Id) = 0\r\n"
			+ "	BEGIN\r\n"
			+ "	RAISERROR('You are not allowed to access this password', 16, 1);\r\n"
			+ "	RETURN;\r\n"
			+ "	END\r\n"
			+ "\r\n"
			+ "	exec dbo.OpenCYNEDEXKey;\r\n"
			+ " 	SELECT\r\n"
			+ "	 n.ID,\r\n"
			+ "	 n.CreatedDate,\r\n"
			+ "	 n.IsPrivate,\r\n"
			+ "	 ISNULL(dbo.CYNEDEXDecryptString(n.Description), n.Description) as Description,\r\n"
			+ "	 n.UserId,\r\n"
			+ "	 n.UpdatedDate,\r\n"
			+ "	 ti.ID as 'TaggedItemId',\r\n"
			+ "	 ti.LinkedItemId,\r\n"
			+ "	 ti.LinkedItemType as 'LinkedItemTypeInt',\r\n"
			+ "	 ti.TagType as 'TagTypeInt',\r\n"
			+ "	 ti.TagTypeId,\r\n"
			+ "	 ti.TagTypeName,\r\n"
			+ "	 U.username,\r\n"
			+ "	 N.CreatedBy,\r\n"
			+ "	 N.UpdatedBy,\r\n"
			+ "	 n.NotifyOnAccess,\r\n"
			+ "	 ISNULL(dbo.CYNEDEXDecryptString(ObjectName), ObjectName) as ObjectName,\r\n"
			+ "	 ISNULL(dbo.CYNEDEXDecryptString(Version), Version) as Version\r\n"
			+ "	 FROM [dbo].[Passwords] n\r\n"
			+ "	 LEFT OUTER JOIN [dbo].[TaggedItems] ti\r\n"
			+ "	 ON n.ID = ti.LinkedItemId and ti.LinkedItemType=2\r\n"
			+ "	 INNER JOIN UsersDecrypted U \r\n"
			+ "	 ON U.UserID = n.UserId\r\n"
			+ "	 WHERE n.ID = @Id\r\n"
			+ "	 exec dbo.CloseCYNEDEXKey;\r\n"
			+ "END\r\n"
			+ "GO\r\n"
			+ "\r\n"
			+ "ALTER PROCEDURE [dbo].[UpdatePassword]	\r\n"
			+ "(\r\n"
			+ "	@Id int,\r\n"
			+ "	@IsPrivate bit,\r\n"
			+ "	@UserId int,	\r\n"
			+ "	@Description nvarchar(max),\r\n"
			+ "	@CreatedDate datetime,\r\n"
			+ "	@UpdatedDate datetime,\r\n"
			+ "	@UpdatedBy int,\r\n"
			+ "    @Version nvarchar(max),\r\n"
			+ "	@NotifyOnAccess bit\r\n"
			+ ")\r\n"
			+ "AS\r\n"
			+ "BEGIN\r\n"
			+ "    exec dbo.OpenCYNEDEXKey;\r\n"
			+ "    IF ((SELECT COUNT(*) FROM (SELECT [UserId], [Description], [CreatedDate], [UpdatedDate], [IsPrivate], [UpdatedBy], [Version] FROM Passwords WHERE ID = @Id\r\n"
			+ "UNION SELECT @UserId, ISNULL(dbo.CYNEDEXEncryptString(@Description), @Description), @CreatedDate, @UpdatedDate, @IsPrivate, @UpdatedBy,ISNULL(dbo.CYNEDEXEncryptString(@Version), @Version) ) T) > 1)\r\n"
			+ "    BEGIN\r\n"
			+ "        INSERT INTO PasswordsHistory (PasswordId, [UserId], [Description], [CreatedDate], [UpdatedDate], [IsPrivate], [UpdatedBy], [Version], [NotifyOnAccess])\r\n"
			+ "        SELECT @Id, [UserId], [Description], [CreatedDate], [UpdatedDate], [IsPrivate], [UpdatedBy], [Version], [NotifyOnAccess] FROM Passwords WHERE Id=@Id;\r\n"
			+ "	    UPDATE [dbo].[Passwords]\r\n"
			+ "	       SET [UserId] = @UserId\r\n"
			+ "		      ,[Description] = ISNULL(dbo.CYNEDEXEncryptString(@Description), @Description)\r\n"
			+ "		      ,[CreatedDate] = @CreatedDate\r\n"
			+ "		      ,[UpdatedDate] = @UpdatedDate\r\n"
			+ "		      ,[IsPrivate] = @IsPrivate\r\n"
			+ "		      ,[UpdatedBy] = @UpdatedBy\r\n"
			+ "              ,[Version]= ISNULL(dbo.CYNEDEXEncryptString(@Version), @Version)\r\n"
			+ "		      ,[NotifyOnAccess]=@NotifyOnAccess\r\n"
			+ "	     WHERE ID = @Id;\r\n"
			+ "    END\r\n"
			+ "    exec dbo.CloseCYNEDEXKey;\r\n"
			+ "END\r\n"
			+ "GO\r\n");
		}

		public override void Down()
		{
		}
	}
}
