using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Add foreign key constraint from UserSkillAssignments to SkillCertifications
    /// if it doesn't exist
    /// </summary>
    [Migration(4442, "Add foreign key constraint from UserSkillAssignments.CertificationId to SkillCertifications.CertificationId")]
    public class Migration4442 : Migration
    {
        /// <summary>
        /// Each step is guarded, so the script can run on databases in any partial state.
        /// SkillCertifications is created first because both assignment tables reference it. If the
        /// CertificationId column block adds the foreign key, the later guarded block sees that it
        /// exists and skips; either way the key is created with ON DELETE SET NULL.
        /// Deleting a certification cascades to UserSkillCertificationAssignments.
        /// The final step drops the unique index on UserID, UserIdentifier and
        /// SkillsetDefinitionId, so the same skillset can then appear more than once per user, for
        /// example once from manual entry and once from a certification.
        /// </summary>
        public override void Up()
        {
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'SkillCertifications')
BEGIN
    CREATE TABLE [dbo].[SkillCertifications](
        [CertificationId] [int] IDENTITY(1,1) NOT NULL,
        [Name] [nvarchar](100) NOT NULL,
        [Code] [nvarchar](50) NULL,
        [Description] [nvarchar](1000) NULL,
        [AssociatedSkillsetId] [int] NOT NULL,
        [GrantedSkillLevel] [int] NOT NULL,
        [UserID] [int] NOT NULL,
        [CreatedDate] [datetime] NOT NULL DEFAULT(GETUTCDATE()),
        [LastModifiedDate] [datetime] NOT NULL DEFAULT(GETUTCDATE()),
        CONSTRAINT [PK_SkillCertifications] PRIMARY KEY CLUSTERED ([CertificationId] ASC),
        CONSTRAINT [FK_SkillCertifications_SkillsetDefinitions] FOREIGN KEY([AssociatedSkillsetId])
            REFERENCES [dbo].[SkillsetDefinitions] ([SkillsetDefinitionId]),
        CONSTRAINT [FK_SkillCertifications_Users] FOREIGN KEY([UserID])
            REFERENCES [dbo].[Users] ([UserID])
    );
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'UserSkillCertificationAssignments')
BEGIN
    CREATE TABLE [dbo].[UserSkillCertificationAssignments](
        [UserCertificationAssignmentId] [int] IDENTITY(1,1) NOT NULL,
        [UserID] [int] NOT NULL,
        [UserIdentifier] [nvarchar](100) NOT NULL,
        [CertificationId] [int] NOT NULL,
        [AssignedDate] [datetime] NOT NULL DEFAULT(GETUTCDATE()),
        [CreatedDate] [datetime] NOT NULL DEFAULT(GETUTCDATE()),
        [LastModifiedDate] [datetime] NOT NULL DEFAULT(GETUTCDATE()),
        CONSTRAINT [PK_UserSkillCertificationAssignments] PRIMARY KEY CLUSTERED ([UserCertificationAssignmentId] ASC),
        CONSTRAINT [FK_UserSkillCertificationAssignments_SkillCertifications] FOREIGN KEY([CertificationId])
            REFERENCES [dbo].[SkillCertifications] ([CertificationId]) ON DELETE CASCADE,
        CONSTRAINT [FK_UserSkillCertificationAssignments_Users] FOREIGN KEY([UserID])
            REFERENCES [dbo].[Users] ([UserID])
    );

    CREATE NONCLUSTERED INDEX [IX_UserSkillCertificationAssignments_UserID_UserIdentifier] ON [dbo].[UserSkillCertificationAssignments]
    (
        [UserID] ASC,
        [UserIdentifier] ASC
    );

    CREATE NONCLUSTERED INDEX [IX_UserSkillCertificationAssignments_CertificationId] ON [dbo].[UserSkillCertificationAssignments]
    (
        [CertificationId] ASC
    );

    CREATE UNIQUE NONCLUSTERED INDEX [IX_UserSkillCertificationAssignments_UserID_UserIdentifier_CertificationId_Unique] ON [dbo].[UserSkillCertificationAssignments]
    (
        [UserID] ASC,
        [UserIdentifier] ASC,
        [CertificationId] ASC
    );
END
GO

-- Add Source column to track if skill is manual (0) or from certification (1)
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'[dbo].[UserSkillAssignments]') AND name = 'Source')
BEGIN
    ALTER TABLE [dbo].[UserSkillAssignments] 
    ADD [Source] [int] NOT NULL DEFAULT(0);
END
GO

-- Add CertificationId column to track which certification granted the skill
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'[dbo].[UserSkillAssignments]') AND name = 'CertificationId')
BEGIN
    ALTER TABLE [dbo].[UserSkillAssignments] 
    ADD [CertificationId] [int] NULL;

    -- Add foreign key constraint to Certifications table
    ALTER TABLE [dbo].[UserSkillAssignments]
    ADD CONSTRAINT [FK_UserSkillAssignments_SkillCertifications] FOREIGN KEY([CertificationId])
        REFERENCES [dbo].[SkillCertifications] ([CertificationId])
        ON DELETE SET NULL;
END
GO

-- Add foreign key constraint for CertificationId in UserSkillAssignments
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = 'FK_UserSkillAssignments_SkillCertifications')
BEGIN
    ALTER TABLE [dbo].[UserSkillAssignments]
    ADD CONSTRAINT [FK_UserSkillAssignments_SkillCertifications] 
    FOREIGN KEY([CertificationId]) REFERENCES [dbo].[SkillCertifications] ([CertificationId])
    ON DELETE SET NULL;
END
GO

-- Add index for better query performance on CertificationId
IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_UserSkillAssignments_CertificationId')
BEGIN
    CREATE NONCLUSTERED INDEX [IX_UserSkillAssignments_CertificationId] 
    ON [dbo].[UserSkillAssignments] ([CertificationId]);
END
GO

-- Drop the existing unique index
IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_UserSkillAssignments_UserID_UserIdentifier_SkillsetDefinitionId')
BEGIN
    DROP INDEX [IX_UserSkillAssignments_UserID_UserIdentifier_SkillsetDefinitionId] ON [dbo].[UserSkillAssignments];
END
GO
");
        }

        /// <summary>
        /// Down is empty, so rolling back succeeds without undoing anything.
        /// </summary>
        public override void Down()
        {
		}
    }
}
