/*
 * Widens DeviceInfo.MsDefenderId to nvarchar(max), creates the tables that hold Defender
 * recommendations and vulnerabilities per device, and registers the
 * SCHEDULE_TASK_AZURE_DEFENDER_SYNC task. DeviceDefenderRecommendation and
 * DeviceDefenderVulnerability each reference Device with cascading delete.
 * DeviceDefenderRecommendationThreats hangs off a recommendation, and
 * DeviceDefenderRecommendationVulnerabilities links recommendations to vulnerabilities with a key
 * on both IDs. The tables are created in dependency order, because each foreign key needs its
 * referenced table to exist already.
 */
using System;
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4320, "#12363: [Devices] Defender Recommendations and Vulnerability Data -1")]
    public class Migration4320 : Migration
    {
        /// <summary>
        /// The MsDefenderId change applies only when the column exists, for example after
        /// Migration4318 added it as uniqueidentifier. Converting it to nvarchar(max) keeps any
        /// stored GUIDs as text.
        /// </summary>
        public override void Up()
        {
            // Deleting a recommendation also deletes its threat rows and link rows. The link's key
            // to DeviceDefenderVulnerability has no ON DELETE action, so a vulnerability row
            // cannot be deleted on its own while a link row still points at it. No GO separates
            // the link-table block from the task insert, so they run in one batch. The task row
            // gets RoleID 1 and is inserted only when its TaskID is absent.
            Execute.Sql(@"
IF EXISTS(SELECT * FROM sys.columns WHERE [name] = N'MsDefenderId' AND [object_id] = OBJECT_ID(N'DeviceInfo'))
BEGIN
	ALTER TABLE [dbo].DeviceInfo ALTER COLUMN MsDefenderId [nvarchar](max) NULL;
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceDefenderRecommendation')
BEGIN
	CREATE TABLE [dbo].[DeviceDefenderRecommendation](
		Id int PRIMARY KEY NOT NULL IDENTITY(1,1),
		DeviceId int NOT NULL,
		DefenderId [nvarchar](max) NOT NULL,
		ProductName [nvarchar](max) NULL,
		RecommendationName [nvarchar](max) NULL,
		Weaknesses bigint NOT NULL,
		Vendor [nvarchar](max) NULL,
		RecommendedVersion [nvarchar](max) NULL,
		RecommendedProgram [nvarchar](max) NULL,
		RecommendedVendor [nvarchar](max) NULL,
		RecommendationCategory [nvarchar](max) NULL,
		SubCategory [nvarchar](max) NULL,
		SeverityScore float NOT NULL,
		PublicExploit bit NOT NULL,
		ActiveAlert bit NOT NULL,
		RemediationType [nvarchar](max) NULL,
		[Status] [nvarchar](max) NULL,
		ConfigScoreImpact float NOT NULL,
		ExposureImpact float NOT NULL,
		TotalMachineCount bigint NOT NULL,
		ExposedMachinesCount bigint NOT NULL,
		NonProductivityImpactedAssets bigint NOT NULL,
		RelatedComponent [nvarchar](max) NULL,	
		FOREIGN KEY (DeviceId) REFERENCES Device (Id) ON DELETE CASCADE
	)
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceDefenderRecommendationThreats')
BEGIN
	CREATE TABLE [dbo].[DeviceDefenderRecommendationThreats](
		Id int PRIMARY KEY NOT NULL IDENTITY(1,1),
		RecommendationId int NOT NULL,
		Threat [nvarchar](max) NOT NULL,
		FOREIGN KEY (RecommendationId) REFERENCES DeviceDefenderRecommendation (Id) ON DELETE CASCADE
	)
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceDefenderVulnerability')
BEGIN
	CREATE TABLE [dbo].DeviceDefenderVulnerability(
		Id int PRIMARY KEY NOT NULL IDENTITY(1,1),
		DeviceId int NOT NULL,
		DefenderId [nvarchar](max) NOT NULL,
		Name [nvarchar](max) NULL,
		Description [nvarchar](max) NULL,
		Severity int NOT NULL,
		CvssV3 [nvarchar](max) NULL,
		ExposedMachines bigint NOT NULL,
		PublishedOn datetime NOT NULL,
		UpdatedOn datetime NOT NULL,
		PublicExploit bit NOT NULL,
		ExploitVerified bit NOT NULL,
		ExploitInKit bit NOT NULL,
		FOREIGN KEY (DeviceId) REFERENCES Device (Id) ON DELETE CASCADE
	)
END
GO



IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceDefenderRecommendationVulnerabilities')
BEGIN
	CREATE TABLE [dbo].DeviceDefenderRecommendationVulnerabilities(
		RecommendationId int NOT NULL,
		VulnerabilityId int NOT NULL,
		PRIMARY KEY (RecommendationId, VulnerabilityId),
		FOREIGN KEY (RecommendationId) REFERENCES DeviceDefenderRecommendation (Id) ON DELETE CASCADE,
		FOREIGN KEY (VulnerabilityId) REFERENCES DeviceDefenderVulnerability (Id) 
	)
END

IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_AZURE_DEFENDER_SYNC')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) VALUES ('SCHEDULE_TASK_AZURE_DEFENDER_SYNC', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.AzureDefenderSyncTask, TalleRex.EnterpriseServer.Code', 1);
END
GO
");
        }
        /// <summary>
        /// Down throws NotImplementedException, so a rollback that reaches version 4320 fails at
        /// this step.
        /// </summary>
        public override void Down()
        {
            throw new NotImplementedException();
        }

    }
}
