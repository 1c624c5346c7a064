/*
 * Reshapes GeneralAccessTokens and rewrites the two stored procedures that write it and read it.
 * The column changes run first: three columns are dropped and TwoFactorAuthCode is renamed to
 * TokenData. The procedures are altered afterwards because both of them name TokenData. Each
 * column step checks Exists first, so a rerun does not fail on a column that is already gone.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
 [Migration(4612, "#13286 [Public Links] Clean up")]
 public class Migration4612 : Migration
 {
  public override void Up()
  {
   if (Schema.Table("GeneralAccessTokens").Column("UserId").Exists())
   {
    Delete.Column("UserId").FromTable("GeneralAccessTokens");
   }
   if (Schema.Table("GeneralAccessTokens").Column("SentToEmail").Exists())
   {
    Delete.Column("SentToEmail").FromTable("GeneralAccessTokens");
   }

   if (Schema.Table("GeneralAccessTokens").Column("RequiresAuthorization").Exists())
   {
    Delete.Column("RequiresAuthorization").FromTable("GeneralAccessTokens");
   }
   // The rename happens only when the old column exists and TokenData does not. If both exist,
   // nothing is renamed and TwoFactorAuthCode is left in place.
   if (Schema.Table("GeneralAccessTokens").Column("TwoFactorAuthCode").Exists()
       && !Schema.Table("GeneralAccessTokens").Column("TokenData").Exists())
   {
    Rename.Column("TwoFactorAuthCode").OnTable("GeneralAccessTokens").To("TokenData");
   }

   // AddGeneralAccessToken sets CreatedDate from the server's GETDATE() rather than from a
   // parameter. It passes TokenData through dbo.NewFieldEncrypt between OpenCYNEDEXKey and
   // CloseCYNEDEXKey, and returns the new row's id in @Id through SCOPE_IDENTITY. ALTER PROCEDURE
   // needs the procedure to exist already.
   Execute.Sql($@"
                ALTER PROCEDURE [dbo].[AddGeneralAccessToken]
                (
                    @AccessTokenGuid UNIQUEIDENTIFIER,
                    @TokenType INT,
                    @ExpirationDate DATETIME,
                    @TokenData NVARCHAR(MAX),
                    @Id INT OUTPUT
                )
                AS
                BEGIN
                    EXEC OpenCYNEDEXKey;

                    INSERT INTO [dbo].[GeneralAccessTokens]
                    (
                        [AccessTokenGuid],
                        [TokenType],
                        [ExpirationDate],
                        [CreatedDate],
                        [TokenData]
                    )
                    VALUES
                    (
                        @AccessTokenGuid,
                        @TokenType,
                        @ExpirationDate,
                        GETDATE(),
                        dbo.NewFieldEncrypt(@TokenData)
                    );

                    SET @Id = SCOPE_IDENTITY();

                    EXEC CloseCYNEDEXKey;
                END
            ");

   // GetGeneralAccessTokenByGuid returns at most one row because of TOP 1, with TokenData passed
   // through dbo.NewFieldDecrypt. A guid with no match gives an empty result set.
   Execute.Sql($@"
                ALTER PROCEDURE [dbo].[GetGeneralAccessTokenByGuid]
                (
                    @AccessTokenGuid UNIQUEIDENTIFIER
                )
                AS
                BEGIN
                    EXEC OpenCYNEDEXKey;

                    SELECT TOP 1
                        [ID],
                        [AccessTokenGuid],
                        [TokenType],
                        [ExpirationDate],
                        [CreatedDate],
                        dbo.NewFieldDecrypt([TokenData]) AS [TokenData]
                    FROM [dbo].[GeneralAccessTokens]
                    WHERE [AccessTokenGuid] = @AccessTokenGuid;

                    EXEC CloseCYNEDEXKey;
                END
            ");
  }

  public override void Down()
  {
  }
 }
}
