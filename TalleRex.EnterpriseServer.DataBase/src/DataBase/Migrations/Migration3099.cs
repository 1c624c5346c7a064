/*
 * Adds storage and procedures for emailed links to a list of passwords. A GeneralAccessTokens row
 * holds the link's GUID, owner, type, target address and expiry. PasswordsAccessTokens rows tie
 * one such token to many Passwords rows. A caller inserts the token through AddGeneralAccessToken,
 * takes the @Id output, and passes it with a comma-separated id list to AddPasswordsAccessTokens.
 * Reading goes from the GUID to the token row, then from the token ID to the passwords. Deleting a
 * token, one by one or through DeleteGeneralAccessTokenExpired, also removes its link rows through
 * the cascading foreign key.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator records 3099 in its version table, so Up runs once per database, ordered
    /// after lower numbers.
    /// </summary>
    [Migration(3099L, "#3099: Password Manager - Ability to send passwords list in email.")]
    public class Migration3099 : Migration
    {
        /// <summary>
        /// Every object is guarded: tables and settings rows are created only when absent, and
        /// procedures are dropped and recreated. A rerun against a partly upgraded database
        /// therefore doesn't fail on duplicates. GO splits the script into batches because CREATE
        /// PROCEDURE must start its own batch.
        /// </summary>
        public override void Up()
        {
            // @Id comes from SCOPE_IDENTITY, so identities made by other scopes don't leak in.
            // AccessTokenGuid has no unique constraint, so the lookup takes TOP 1. GetStringValues
            // splits @PasswordsIds on commas, one row per value: '5,9' adds PasswordId 5 and 9
            // under the same token, and the Passwords foreign key rejects unknown ids. The key is
            // opened before decryption and closed after it. ISNULL returns the stored Description
            // when decryption yields NULL. Expiry is compared with GETDATE(), so ExpirationDate
            // must use the server's clock. The lifespan is stored as both '24' and 24.
            this.Execute.Sql(@"IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'GeneralAccessTokens')
BEGIN
	CREATE TABLE [dbo].[GeneralAccessTokens](
		[ID] [int] IDENTITY(1,1) NOT NULL,
		[UserId] [int] NOT NULL,
		[AccessTokenGuid] [uniqueidentifier] NOT NULL,
		[TokenType] [int] NOT NULL,
		[SentToEmail] [nvarchar](512) NULL,
		[ExpirationDate] [datetime] NOT NULL,
		[CreatedDate] [datetime] NOT NULL,
	 CONSTRAINT [PK_GeneralAccessTokens] PRIMARY KEY CLUSTERED 
	(
		[ID] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]
	ALTER TABLE [dbo].[GeneralAccessTokens] ADD  CONSTRAINT [DF_GeneralAccessTokens_CreatedDate]  DEFAULT (getdate()) FOR [CreatedDate]
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddGeneralAccessToken')
DROP PROCEDURE [dbo].[AddGeneralAccessToken]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[AddGeneralAccessToken]
(
	@UserId int,
	@AccessTokenGuid uniqueidentifier,
	@TokenType int,
	@SentToEmail nvarchar(512),
	@ExpirationDate datetime,
	@Id INT OUTPUT
)
AS
BEGIN
	INSERT INTO [dbo].[GeneralAccessTokens]
           ([UserId]
		   ,[AccessTokenGuid]
		   ,[TokenType]
		   ,[SentToEmail]
           ,[ExpirationDate]
           ,[CreatedDate])
     VALUES
           (@UserId
		   ,@AccessTokenGuid
		   ,@TokenType
		   ,@SentToEmail
           ,@ExpirationDate
           ,GETDATE())

	SET @ID = SCOPE_IDENTITY()
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetGeneralAccessTokenByGuid')
DROP PROCEDURE [dbo].[GetGeneralAccessTokenByGuid]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[GetGeneralAccessTokenByGuid]
(
	@AccessTokenGuid uniqueidentifier
)
AS
BEGIN
	SELECT TOP 1 [ID]
	  ,[UserId]
      ,[AccessTokenGuid]
      ,[TokenType]
      ,[SentToEmail]
      ,[ExpirationDate]
      ,[CreatedDate]
	FROM [dbo].[GeneralAccessTokens]
	WHERE [AccessTokenGuid] = @AccessTokenGuid
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteGeneralAccessToken')
DROP PROCEDURE [dbo].[DeleteGeneralAccessToken]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[DeleteGeneralAccessToken]
(
	@ID int
)
AS
BEGIN
	DELETE FROM [dbo].[GeneralAccessTokens]
	WHERE [ID] = @ID
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteGeneralAccessTokenExpired')
DROP PROCEDURE [dbo].[DeleteGeneralAccessTokenExpired]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[DeleteGeneralAccessTokenExpired]
AS
BEGIN
	DELETE FROM [dbo].[GeneralAccessTokens]
	WHERE [ExpirationDate] < GETDATE()
END
GO


IF NOT EXISTS (SELECT * FROM SystemSettings WHERE SettingsName = 'GeneralAccessTokensSettings')
BEGIN
	INSERT INTO SystemSettings
	VALUES('GeneralAccessTokensSettings', 'LinkAccessForPasswordsListLifeSpan', '24', 24)
END
GO

IF NOT EXISTS (SELECT * FROM UserSettings WHERE SettingsName = 'GeneralAccessTokensSettings' AND UserID = 1)
BEGIN
	INSERT INTO UserSettings
	VALUES
	(1, 'GeneralAccessTokensSettings', 'PasswordsListViewLinkExpiredMessage', 'You link has been expired. Please contact customer service.')
END
GO


IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'PasswordsAccessTokens')
BEGIN
	CREATE TABLE [dbo].[PasswordsAccessTokens](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[GeneralAccessTokenId] [int] NOT NULL,
	[PasswordId] [int] NOT NULL,
	CONSTRAINT [PK_PasswordsAccessTokens] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]
	
	ALTER TABLE [dbo].[PasswordsAccessTokens]  WITH CHECK ADD  CONSTRAINT [FK_PasswordsAccessTokens_GeneralAccessTokens] FOREIGN KEY([GeneralAccessTokenId])
	REFERENCES [dbo].[GeneralAccessTokens] ([ID])
	ON DELETE CASCADE
	
	ALTER TABLE [dbo].[PasswordsAccessTokens] CHECK CONSTRAINT [FK_PasswordsAccessTokens_GeneralAccessTokens]
	
	ALTER TABLE [dbo].[PasswordsAccessTokens]  WITH CHECK ADD  CONSTRAINT [FK_PasswordsAccessTokens_Passwords] FOREIGN KEY([PasswordId])
	REFERENCES [dbo].[Passwords] ([ID])
	ON DELETE CASCADE
	
	ALTER TABLE [dbo].[PasswordsAccessTokens] CHECK CONSTRAINT [FK_PasswordsAccessTokens_Passwords]
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddPasswordsAccessTokens')
DROP PROCEDURE [dbo].[AddPasswordsAccessTokens]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[AddPasswordsAccessTokens]
(
	@GeneralAccessTokenId int,
	@PasswordsIds nvarchar(max)
)
AS
BEGIN
	INSERT INTO [dbo].[PasswordsAccessTokens]
           ([GeneralAccessTokenId]
           ,[PasswordId])
    SELECT 
		@GeneralAccessTokenId as [GeneralAccessTokenId],
		[Value] AS [PasswordId]
	FROM GetStringValues(@PasswordsIds,',')
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPasswordsInfoByGeneralAccessTokenId')
DROP PROCEDURE [dbo].[GetPasswordsInfoByGeneralAccessTokenId]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[GetPasswordsInfoByGeneralAccessTokenId]
(
	@GeneralAccessTokenId int
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	SELECT
	   pat.[Id]
	  ,p.[ID] as PasswordId
      ,p.[UserId] as PasswordUserId
      ,ISNULL(dbo.CYNEDEXDecryptString(p.[Description]), p.[Description]) as [PasswordDescription]
   FROM [dbo].[PasswordsAccessTokens] pat 
   INNER JOIN [dbo].[Passwords] p ON pat.PasswordId = p.ID
   WHERE pat.GeneralAccessTokenId = @GeneralAccessTokenId

   EXEC CloseCYNEDEXKey
END
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPasswordsAccessTokensByIds')
DROP PROCEDURE [dbo].[GetPasswordsAccessTokensByIds]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[GetPasswordsAccessTokensByIds]
(
	@Id int,
	@GeneralAccessTokenId int
)
AS
BEGIN
	SELECT
	   [Id],
	   [GeneralAccessTokenId],
	   [PasswordId]
   FROM [dbo].[PasswordsAccessTokens]
   WHERE GeneralAccessTokenId = @GeneralAccessTokenId
   AND Id = @Id
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeletePasswordAccessTokens')
DROP PROCEDURE [dbo].[DeletePasswordAccessTokens]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[DeletePasswordAccessTokens]
(
	@ID int
)
AS
BEGIN
	DELETE FROM [dbo].[PasswordsAccessTokens]
	WHERE [ID] = @ID
END
GO");

        }

        /// <summary>
        /// Down throws, so any rollback that reaches this migration stops here instead of partly
        /// reverting the schema.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
