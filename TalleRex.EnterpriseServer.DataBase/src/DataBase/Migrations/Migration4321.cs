/*
 * Creates the AgentModels table when it is absent. Each row is a named model with reasoning and
 * default flags, an optional description of up to 1000 characters, and free-form ntext endpoint
 * data. Each row belongs to a Users row and is deleted when that user is deleted.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4321, "#12137: [Telrivan] AI Profile")]
    public class Migration4321 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AgentModels')
BEGIN
    CREATE TABLE [dbo].[AgentModels](
        [AgentModelId] INT PRIMARY KEY IDENTITY(1,1) NOT NULL,
        [Name] NVARCHAR(100) NOT NULL,
        [IsReasoning] BIT NOT NULL,
        [IsDefault] BIT NOT NULL,
        [AgentModelEndpointsData] NTEXT NULL,
        [UserID] INT NOT NULL,
        [Description] NVARCHAR(1000) NULL,
        FOREIGN KEY([UserID]) REFERENCES [dbo].[Users] ([UserID]) ON DELETE CASCADE
    )
END
GO");
        }
        public override void Down()
        {
            throw new NotImplementedException();
        }

    }
}
