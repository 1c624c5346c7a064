/*
 * Creates SkillsetUpdateRequests, one row per request from a user to a peer. Status is text and
 * defaults to 'Pending'. Skills and certifications are stored as JSON text, and the decision
 * fields stay NULL until they are filled.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [FluentMigrator.Migration(4740, "#13695. Add SkillsetUpdateRequests table for Skillset Update Request workflow")]
    public class Migration4740 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // Any existing table of this name is dropped first, so each run of Up leaves an empty
            // table. Only the UserId key cascades, so deleting a user removes that user's own
            // requests. PeerId and DecidedByPeerId have no delete action, so a user still named in
            // them cannot be deleted while those rows remain. The index on UserId, then Status,
            // serves lookups of one user's requests by status.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'SkillsetUpdateRequests')
BEGIN
    DROP TABLE [dbo].[SkillsetUpdateRequests]
END
GO

CREATE TABLE [dbo].[SkillsetUpdateRequests]
(
    [Id]                 INT            IDENTITY(1,1) NOT NULL,
    [UserId]             INT            NOT NULL,
    [PeerId]             INT            NOT NULL,
    [Status]             NVARCHAR(20)   NOT NULL DEFAULT 'Pending',
    [SkillsJson]         NVARCHAR(MAX)  NULL,
    [CertificationsJson] NVARCHAR(MAX)  NULL,
    [DecisionComment]    NVARCHAR(2000) NULL,
    [DecidedByPeerId]    INT            NULL,
    [DecisionDateUtc]    DATETIME2      NULL,
    [CreatedDateUtc]     DATETIME2      NOT NULL DEFAULT SYSUTCDATETIME(),
    [UpdatedDateUtc]     DATETIME2      NOT NULL DEFAULT SYSUTCDATETIME(),
    CONSTRAINT [PK_SkillsetUpdateRequests] PRIMARY KEY CLUSTERED ([Id] ASC),
    CONSTRAINT [FK_SkillsetUpdateRequests_Users_UserId]    FOREIGN KEY ([UserId]) REFERENCES [dbo].[Users] ([UserID]) ON DELETE CASCADE,
    CONSTRAINT [FK_SkillsetUpdateRequests_Users_PeerId]    FOREIGN KEY ([PeerId]) REFERENCES [dbo].[Users] ([UserID]),
    CONSTRAINT [FK_SkillsetUpdateRequests_Users_DecidedBy] FOREIGN KEY ([DecidedByPeerId]) REFERENCES [dbo].[Users] ([UserID])
)
GO

CREATE INDEX [IX_SkillsetUpdateRequests_UserId_Status] ON [dbo].[SkillsetUpdateRequests] ([UserId], [Status])
GO
");
        }

        public override void Down()
        {
        }
    }
}
