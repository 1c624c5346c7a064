/*
 * Adds a RequiresAuthorization flag to general access tokens and redefines the procedures that
 * read and create tokens so they carry it. The column is added first because both ALTER PROCEDURE
 * statements name it, and SQL Server checks the columns of existing tables when compiling them.
 * Reading and writing still pass the two-factor code through NewFieldDecrypt and NewFieldEncrypt,
 * between calls to OpenCYNEDEXKey and CloseCYNEDEXKey.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

// ReSharper disable once IdentifierTypo
[Migration(4377, "[#12284]. [Documentation > Password] Add \"Require Authorization\" option when sending a password to email")]
public class Migration4377 : Migration
{
    public override void Up()
    {
        // NOT NULL DEFAULT 0 fills every existing token with 0, so tokens created before this
        // migration read as not requiring authorization; the existence check lets the step be
        // rerun.
        Execute.Sql(@"
                IF NOT EXISTS (
                    SELECT * 
                    FROM INFORMATION_SCHEMA.COLUMNS 
                    WHERE TABLE_NAME = 'GeneralAccessTokens' 
                      AND COLUMN_NAME = 'RequiresAuthorization'
                )
                BEGIN
                    ALTER TABLE GeneralAccessTokens 
                    ADD RequiresAuthorization BIT NOT NULL DEFAULT 0
                END
            ");

        // Returns at most one token for the given GUID, now including RequiresAuthorization next
        // to the decrypted two-factor code.
        Execute.Sql(@"
                ALTER PROCEDURE [dbo].[GetGeneralAccessTokenByGuid]
                (
                    @AccessTokenGuid UNIQUEIDENTIFIER
                )
                AS
                BEGIN
                    EXEC OpenCYNEDEXKey;

                    SELECT TOP 1 
                        [ID],
                        [UserId],
                        [AccessTokenGuid],
                        [TokenType],
                        [SentToEmail],
                        [ExpirationDate],
                        [CreatedDate],
                        [RequiresAuthorization],
                        dbo.NewFieldDecrypt([TwoFactorAuthCode]) AS [TwoFactorAuthCode]                       
                    FROM [dbo].[GeneralAccessTokens]
                    WHERE [AccessTokenGuid] = @AccessTokenGuid;

                    EXEC CloseCYNEDEXKey;
                END
            ");

        // @RequiresAuthorization has no default, so every call to AddGeneralAccessToken must now
        // supply it. CreatedDate is set from GETDATE on the server. @Id receives SCOPE_IDENTITY,
        // which is the identity value produced by this insert in this scope rather than one
        // produced by a trigger.
        Execute.Sql(@"
                ALTER PROCEDURE [dbo].[AddGeneralAccessToken]
                (
                    @UserId INT,
                    @AccessTokenGuid UNIQUEIDENTIFIER,
                    @TokenType INT,
                    @SentToEmail NVARCHAR(512),
                    @ExpirationDate DATETIME,
                    @TwoFactorAuthCode NVARCHAR(MAX),
                    @RequiresAuthorization BIT,
                    @Id INT OUTPUT
                )
                AS
                BEGIN
                    EXEC OpenCYNEDEXKey;

                    INSERT INTO [dbo].[GeneralAccessTokens]
                    (
                        [UserId],
                        [AccessTokenGuid],
                        [TokenType],
                        [SentToEmail],
                        [ExpirationDate],
                        [CreatedDate],
                        [RequiresAuthorization],
                        [TwoFactorAuthCode]         
                    )
                    VALUES
                    (
                        @UserId,
                        @AccessTokenGuid,
                        @TokenType,
                        @SentToEmail,
                        @ExpirationDate,
                        GETDATE(),
                        @RequiresAuthorization,
                        dbo.NewFieldEncrypt(@TwoFactorAuthCode)         
                    );

                    SET @Id = SCOPE_IDENTITY();

                    EXEC CloseCYNEDEXKey;
                END
            ");
    }

    public override void Down()
    {
    }
}
