/*
 * Adds a nullable int ProductId column to DomainRegistrarTopLevelDomains, and existing rows get
 * NULL.
 */
using System;
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2071, "#908 Godaddy: Default Addon / Product Plan")]
    public class Migration2071 : Migration
    {
        public override void Up()
        {
            // The guard checks sys.columns against user tables (type 'U') in sys.objects by name,
            // so the ALTER runs only while the column is absent.
            this.Execute.Sql(@"
IF NOT EXISTS(select 1 from sys.columns COLS INNER JOIN sys.objects OBJS ON OBJS.object_id=COLS.object_id and OBJS.type='U' AND 
	OBJS.name='DomainRegistrarTopLevelDomains' AND COLS.name='ProductId')
BEGIN
	ALTER TABLE DomainRegistrarTopLevelDomains ADD [ProductId] int NULL;
END
GO
");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
