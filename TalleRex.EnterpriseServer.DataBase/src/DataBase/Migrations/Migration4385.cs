/*
 * Creates the Documents table and its DocumentsLog table in one script that runs only while no
 * table named Documents exists. If Documents is already there, everything is skipped, DocumentsLog
 * included. Session options are set first, then each table is created with its identity clustered
 * key in its own transaction.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration( 4385, "#6921 Create Documents and DocumentsLog tables" )]
public class Migration4385 : Migration
{
	/// <summary>
	/// Documents.UserId references Users and DocumentsLog.DocumentId references Documents, both
	/// with ON DELETE CASCADE. Deleting a user therefore removes their documents and, through them,
	/// every log row. DriveItemId gets a non-unique index for lookups.
	/// </summary>
	private const string Sql = @"IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'Documents')
BEGIN
    BEGIN TRANSACTION
    SET QUOTED_IDENTIFIER ON
    SET ARITHABORT ON
    SET NUMERIC_ROUNDABORT OFF
    SET CONCAT_NULL_YIELDS_NULL ON
    SET ANSI_NULLS ON
    SET ANSI_PADDING ON
    SET ANSI_WARNINGS ON
    COMMIT
    BEGIN TRANSACTION
    ALTER TABLE dbo.Users SET (LOCK_ESCALATION = TABLE)
    COMMIT
    BEGIN TRANSACTION
    CREATE TABLE dbo.Documents
        (
        Id int IDENTITY(1,1) NOT NULL,
        DriveItemId nvarchar(256) NOT NULL,
        UserId int NOT NULL,
        ParentFolderId nvarchar(256) NOT NULL,
        IsFolder bit NOT NULL,
        IsPrivate bit NOT NULL,
        CreatedDate datetimeoffset(7) NOT NULL,
        UpdatedDate datetimeoffset(7) NOT NULL,
        CreatedBy int NOT NULL,
        UpdatedBy int NOT NULL
        )  ON [PRIMARY]

    ALTER TABLE dbo.Documents ADD CONSTRAINT
        PK_Documents PRIMARY KEY CLUSTERED 
        (
        Id
        ) WITH( STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
    
    CREATE NONCLUSTERED INDEX IX_Documents ON dbo.Documents
        (
        DriveItemId
        ) WITH( STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]

    ALTER TABLE dbo.Documents ADD CONSTRAINT
        FK_Documents_Users FOREIGN KEY
        (
        UserId
        ) REFERENCES dbo.Users
        (
        UserID
        ) ON UPDATE  NO ACTION 
         ON DELETE  CASCADE 
        
    ALTER TABLE dbo.Documents SET (LOCK_ESCALATION = TABLE)
    COMMIT
    BEGIN TRANSACTION
    CREATE TABLE dbo.DocumentsLog
        (
        Id int IDENTITY(1,1) NOT NULL,
        DocumentId int NOT NULL,
        UserId int NOT NULL,
        CreatedDate datetimeoffset(7) NOT NULL,
        Comment nvarchar(4000) NOT NULL
        )  ON [PRIMARY]

    ALTER TABLE dbo.DocumentsLog ADD CONSTRAINT
        PK_DocumentsLog PRIMARY KEY CLUSTERED 
        (
        Id
        ) WITH( STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
    
    ALTER TABLE dbo.DocumentsLog ADD CONSTRAINT
        FK_DocumentsLog_Documents FOREIGN KEY
        (
        DocumentId
        ) REFERENCES dbo.Documents
        (
        Id
        ) ON UPDATE  NO ACTION 
         ON DELETE  CASCADE 

    ALTER TABLE dbo.DocumentsLog SET (LOCK_ESCALATION = TABLE)
    COMMIT
END
GO";

	public override void Up()
	{
		Execute.Sql( Sql );
	}

	/// <summary>
	/// Rolling back throws, so both tables stay once they are created.
	/// </summary>
	public override void Down()
	{
		throw new NotSupportedException();
	}
}
