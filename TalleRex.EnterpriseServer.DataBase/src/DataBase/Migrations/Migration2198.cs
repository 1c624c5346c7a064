/*
 * Redefines GetAllEncrypteds to return distinct non-null secrets. These come from non-empty
 * password-named properties in three property tables, both Servers password columns, and Users
 * passwords that have no salt.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2198, "Set SQL Encryption button fix")]
    public class Migration2198 : Migration
    {
        public override void Up()
        {
            // The explicit COLLATE on the first branch gives the combined column a
            // case-insensitive collation. UNION and DISTINCT therefore treat values that differ
            // only in case as one.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetAllEncrypteds]
AS
  Select DISTINCT([Pass])
  FROM (
    SELECT [Pass]=cast([PropertyValue] as nvarchar(max)) COLLATE Latin1_General_CI_AS 
    FROM [dbo].[ServiceProperties]
    WHERE [PropertyName] like '%password%' AND cast([PropertyValue] as nvarchar(max)) <> N''
    
    UNION
    
    SELECT [Pass]=cast([PropertyValue] as nvarchar(max)) 
    FROM [dbo].[ServiceItemProperties]
    WHERE [PropertyName] like '%password%' AND cast([PropertyValue] as nvarchar(max)) <> N''
    
    UNION
    
    SELECT [Pass]=cast([PropertyValue] as nvarchar(max)) 
    FROM [dbo].[SystemSettings]
    WHERE [PropertyName] like '%password%' AND cast([PropertyValue] as nvarchar(max)) <> N''
    
    UNION
    
    SELECT [Pass]=[Password] 
    FROM [dbo].[Servers]
    
    UNION
    
    SELECT [Pass]=[ADPassword] 
    FROM [dbo].[Servers]
    
    UNION
    
    SELECT [Pass]=[Password] 
    FROM [dbo].[Users] 
    WHERE Salt is NULL
    
  ) p WHERE Pass is not null
");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
