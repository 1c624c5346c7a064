/*
 * Creates the ObjectAuditLog table unless a table of that name exists. Id is an identity key
 * starting at 1, and PrevId is an optional self reference, so a row can point to an earlier log
 * row; any non-NULL PrevId must match an existing Id.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3246, "#5210: Org Users - Audit changes")]
    public class Migration3246 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'ObjectAuditLog')
BEGIN
	CREATE TABLE ObjectAuditLog
	(
		Id bigint PRIMARY KEY NOT NULL IDENTITY (1,1),
		PrevId bigint NULL,
		ActorId int NOT NULL,
		ObjectTypeId int NOT NULL,
		ObjectId varchar(100),
		ActionTypeId int NOT NULL,
		CreateDateUtc datetime NOT NULL,
		Message nvarchar (200) NOT NULL,
		ContentType varchar (200),
		Content ntext,
		FOREIGN KEY (PrevId) REFERENCES ObjectAuditLog (Id)
	)
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
