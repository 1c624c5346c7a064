/*
 * Extends Users with nullable columns for a key prefix, salt, hash and three timestamps, plus a
 * filtered index on the prefix. Every step is wrapped in an existence check, so Up can run against
 * a table that already has some of these objects. Down undoes the work in reverse: the index
 * first, then the columns from the last added to the first.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

// Adding nullable columns only — existing rows get NULL (no active token).
//
// Pattern matches the user password scheme (Users.Password + Users.Salt):
//   AiKeyPrefix    — 16-char lookup identifier.
//   AiKeySalt      — per-user salt.
//   AiKeyHash      — hash via CryptoUtils.CreatePasswordHash.
//   AiKeyCreatedAt — creation time of the key.
//   AiKeyValidTo   — expiry of the key.
//   AiKeyLastUsedAt— time the key was last used.
[Migration(4765, "Add per-user AI API key columns to Users (one-key-per-user). " +
                  "Argon2id Hash + Salt + Prefix scheme used by the new " +
                  "X-API-Key auth handler for the WelteRel integration. " +
                  "Same pattern as Password/Salt and AuthToken/AuthTokenSalt — " +
                  "hash via CryptoUtils.CreatePasswordHash, verify via " +
                  "CryptoUtils.VerifyPassword. Plain raw key is never stored.")]
public class Migration4765 : Migration
{
    /// <summary>
    /// Each column gets its own check and ALTER, so a partly applied earlier run only adds what is
    /// still absent instead of failing on a duplicate column.
    /// </summary>
    public override void Up()
    {
        if (!Schema.Table("Users").Column("AiKeyPrefix").Exists())
        {
            // Sixteen characters is the prefix width. SQL Server rejects a longer value with a
            // truncation error on insert or update.
            Alter.Table("Users")
                .AddColumn("AiKeyPrefix").AsString(16).Nullable();
        }

        if (!Schema.Table("Users").Column("AiKeySalt").Exists())
        {
            // FluentMigrator's SQL Server generator turns a size of int.MaxValue into
            // NVARCHAR(MAX), so salt and hash lengths are not capped by the column.
            Alter.Table("Users")
                .AddColumn("AiKeySalt").AsString(int.MaxValue).Nullable();
        }

        if (!Schema.Table("Users").Column("AiKeyHash").Exists())
        {
            Alter.Table("Users")
                .AddColumn("AiKeyHash").AsString(int.MaxValue).Nullable();
        }

        if (!Schema.Table("Users").Column("AiKeyCreatedAt").Exists())
        {
            Alter.Table("Users")
                .AddColumn("AiKeyCreatedAt").AsDateTime().Nullable();
        }

        if (!Schema.Table("Users").Column("AiKeyValidTo").Exists())
        {
            Alter.Table("Users")
                .AddColumn("AiKeyValidTo").AsDateTime().Nullable();
        }

        if (!Schema.Table("Users").Column("AiKeyLastUsedAt").Exists())
        {
            Alter.Table("Users")
                .AddColumn("AiKeyLastUsedAt").AsDateTime().Nullable();
        }

        // Filtered index on AiKeyPrefix — lookup key for verification. Only
        // rows of users who have a key are indexed.
        Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_Users_AiKeyPrefix'
               AND object_id = OBJECT_ID('dbo.Users'))
BEGIN
    CREATE NONCLUSTERED INDEX [IX_Users_AiKeyPrefix]
    ON [dbo].[Users] ([AiKeyPrefix])
    WHERE [AiKeyPrefix] IS NOT NULL
END
");
    }

    /// <summary>
    /// The index is dropped before any column because SQL Server refuses to drop a column that an
    /// index still references. The column checks let Down finish even if Up stopped partway.
    /// </summary>
    public override void Down()
    {
        Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_Users_AiKeyPrefix'
           AND object_id = OBJECT_ID('dbo.Users'))
BEGIN
    DROP INDEX [IX_Users_AiKeyPrefix] ON [dbo].[Users]
END
");

        if (Schema.Table("Users").Column("AiKeyLastUsedAt").Exists())
            Delete.Column("AiKeyLastUsedAt").FromTable("Users");
        if (Schema.Table("Users").Column("AiKeyValidTo").Exists())
            Delete.Column("AiKeyValidTo").FromTable("Users");
        if (Schema.Table("Users").Column("AiKeyCreatedAt").Exists())
            Delete.Column("AiKeyCreatedAt").FromTable("Users");
        if (Schema.Table("Users").Column("AiKeyHash").Exists())
            Delete.Column("AiKeyHash").FromTable("Users");
        if (Schema.Table("Users").Column("AiKeySalt").Exists())
            Delete.Column("AiKeySalt").FromTable("Users");
        if (Schema.Table("Users").Column("AiKeyPrefix").Exists())
            Delete.Column("AiKeyPrefix").FromTable("Users");
    }
}
