/*
 * Creates the CustomFields table and four procedures to read, add, rename and delete its rows.
 * Each field carries a CustomFieldId, a DisplayName and an optional ItemId. Fields with a NULL
 * ItemId are read together as one group, and fields with an ItemId are read per item.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3374, "User-defined custom fields")]
public class Migration3374 : Migration
{
	public override void Up()
	{
		// GetCustomFields branches on NULL because under ANSI_NULLS, "ItemId = NULL" matches
		// nothing. Passing NULL therefore returns only fields not tied to an item, and passing 5
		// returns only rows whose ItemId is 5. AddCustomField has no uniqueness check, so the same
		// CustomFieldId can be added twice. UpdateCustomField changes only DisplayName and finds
		// the row by the identity Id. Both UpdateCustomField and DeleteCustomField affect zero
		// rows, without an error, when the Id does not exist. Each procedure is dropped if present
		// and then recreated, so the script can run again.
		Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'CustomFields')
BEGIN
	CREATE TABLE [dbo].[CustomFields](
		[Id] INT IDENTITY(1, 1) NOT NULL PRIMARY KEY,
		[CustomFieldId] INT NOT NULL,		
		[DisplayName] NVARCHAR(100) NOT NULL,
		[ItemId] INT NULL
	);
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetCustomFields')
DROP PROCEDURE [dbo].[GetCustomFields]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO

CREATE PROCEDURE [dbo].[GetCustomFields]
    @ItemId INT
AS
BEGIN    
    IF @ItemId IS NULL
		SELECT * FROM dbo.CustomFields WHERE ItemId IS NULL
	ELSE
		SELECT * FROM dbo.CustomFields WHERE ItemId = @ItemId    
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddCustomField')
DROP PROCEDURE [dbo].[AddCustomField]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO

CREATE PROCEDURE [dbo].[AddCustomField]
    @CustomFieldId INT,
    @DisplayName NVARCHAR(100),
    @ItemId INT
AS
BEGIN    
    INSERT INTO dbo.CustomFields (CustomFieldId, DisplayName, ItemId)
    VALUES (@CustomFieldId, @DisplayName, @ItemId)
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateCustomField')
DROP PROCEDURE [dbo].[UpdateCustomField]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO

CREATE PROCEDURE [dbo].[UpdateCustomField]
    @Id INT,
    @DisplayName NVARCHAR(100)    
AS
BEGIN    
    UPDATE dbo.CustomFields SET DisplayName = @DisplayName
    WHERE Id = @Id
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteCustomField')
DROP PROCEDURE [dbo].[DeleteCustomField]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO

CREATE PROCEDURE [dbo].[DeleteCustomField]
    @Id INT
AS
BEGIN    
    DELETE FROM dbo.CustomFields
    WHERE Id = @Id
END
GO
");
	}

	public override void Down()
	{
		throw new NotSupportedException();
	}
}
