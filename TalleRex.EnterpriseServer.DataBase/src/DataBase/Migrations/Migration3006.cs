/*
 * Adds an IsNotificationSent flag to DomainsAccessTokens and rebuilds the stored procedures that
 * use that table. AddDomainAccessToken always stores the flag as 0. GetDomainAccessTokenByGuid
 * returns the flag with the rest of the row. UpdateDomainAccessTokenIsNotificationSent sets the
 * flag by row ID. The per-domain expired-token delete procedure is dropped, and
 * DeleteDomainAccessTokenExpired, which takes no parameters, removes every token whose
 * ExpirationDate is earlier than the current server time.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order and records each applied
    /// version, so 3006 runs after 3005 and only once per database.
    /// </summary>
    [Migration(3006, "#2023. Domain Expiration Report - customer links. Add set if IsNotificationSent")]
    public class Migration3006 : Migration
    {
        public override void Up()
        {
            // The sys.columns check lets the column add be run again safely, and DEFAULT(0) gives
            // existing rows a value so NOT NULL holds. Each procedure is dropped if present and
            // then recreated. GO splits the script into batches because CREATE PROCEDURE must
            // start its own batch. TOP 1 without ORDER BY returns an arbitrary row if a guid
            // appears twice. An update with an unknown ID changes zero rows.
            Execute.Sql("--add new column to table\r\nIF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'IsNotificationSent' AND Object_ID = Object_ID(N'dbo.DomainsAccessTokens'))\r\nBEGIN\r\n\tALTER TABLE [dbo].[DomainsAccessTokens]\r\n\tADD IsNotificationSent BIT NOT NULL DEFAULT(0)\r\nEND\r\n\r\nIF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddDomainAccessToken')\r\nDROP PROCEDURE [dbo].[AddDomainAccessToken]\r\nGO\r\n\r\nSET ANSI_NULLS ON\r\nGO\r\nSET QUOTED_IDENTIFIER ON\r\nGO\r\n\r\nCREATE PROCEDURE [dbo].[AddDomainAccessToken]\r\n(\r\n\t@OwnerUserID INT,\r\n\t@CustomerID INT,\r\n\t@DomainID INT,\r\n\t@AccessTokenGuid uniqueidentifier,\r\n\t@ExpirationDate datetime,\r\n\t@TokenType int\r\n)\r\nAS\r\nBEGIN\r\n\tINSERT INTO [dbo].[DomainsAccessTokens]\r\n           ([OwnerUserID]\r\n\t\t   ,[CustomerID]\r\n\t\t   ,[DomainID]\r\n           ,[AccessTokenGuid]\r\n           ,[ExpirationDate]\r\n           ,[TokenType]\r\n           ,[CreatedDate]\r\n\t\t   ,[IsNotificationSent])\r\n     VALUES\r\n           (@OwnerUserID\r\n\t\t   ,@CustomerID\r\n\t\t   ,@DomainID\r\n           ,@AccessTokenGuid\r\n           ,@ExpirationDate\r\n           ,@TokenType\r\n           ,GETDATE()\r\n\t\t   ,0)\r\nEND\r\nGO\r\n\r\n\r\n\r\nIF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDomainAccessTokenByGuid')\r\nDROP PROCEDURE [dbo].[GetDomainAccessTokenByGuid]\r\nGO\r\n\r\nSET ANSI_NULLS ON\r\nGO\r\nSET QUOTED_IDENTIFIER ON\r\nGO\r\n\r\nCREATE PROCEDURE [dbo].[GetDomainAccessTokenByGuid]\r\n(\r\n\t@AccessTokenGuid uniqueidentifier\r\n)\r\nAS\r\nBEGIN\r\n\tSELECT TOP 1 [ID]\r\n\t  ,[OwnerUserID]\r\n\t  ,[CustomerID]\r\n      ,[DomainID]\r\n      ,[AccessTokenGuid]\r\n      ,[ExpirationDate]\r\n      ,[TokenType]\r\n      ,[CreatedDate]\r\n\t  ,[IsNotificationSent]\r\n\tFROM [dbo].[DomainsAccessTokens]\r\n\tWHERE [AccessTokenGuid] = @AccessTokenGuid\r\nEND\r\nGO\r\n\r\nIF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateDomainAccessTokenIsNotificationSent')\r\nDROP PROCEDURE [dbo].[UpdateDomainAccessTokenIsNotificationSent]\r\nGO\r\n\r\nSET ANSI_NULLS ON\r\nGO\r\nSET QUOTED_IDENTIFIER ON\r\nGO\r\n\r\nCREATE PROCEDURE [dbo].[UpdateDomainAccessTokenIsNotificationSent]\r\n(\r\n\t@ID int,\r\n\t@IsNotificationSent bit\r\n)\r\nAS\r\nBEGIN\r\n\tUPDATE [dbo].[DomainsAccessTokens]\r\n\tSET IsNotificationSent = @IsNotificationSent\r\n\tWHERE [ID] = @ID\r\nEND\r\nGO\r\n\r\n\r\nIF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteDomainAccessTokenExpiredByDomain')\r\nDROP PROCEDURE [dbo].[DeleteDomainAccessTokenExpiredByDomain]\r\nGO\r\n\r\n\r\nIF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteDomainAccessTokenExpired')\r\nDROP PROCEDURE [dbo].[DeleteDomainAccessTokenExpired]\r\nGO\r\n\r\nSET ANSI_NULLS ON\r\nGO\r\nSET QUOTED_IDENTIFIER ON\r\nGO\r\n\r\nCREATE PROCEDURE [dbo].[DeleteDomainAccessTokenExpired]\r\nAS\r\nBEGIN\r\n\tDELETE FROM [dbo].[DomainsAccessTokens]\r\n\tWHERE [ExpirationDate] < GETDATE()\r\nEND\r\nGO");
        }

        public override void Down()
        {
        }
    }
}
