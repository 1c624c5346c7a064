/*
 * Redefines DeleteCertificate, which deletes from SSLCertificates behind a package rights check.
 * It also recreates DeleteDocCertificate, which removes a Certificates row together with its tag,
 * access and log rows.
 */
using System;
using FluentMigrator;
namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(2229, "Cert deletion fix")]
	public class Migration2229 : Migration
	{
		public override void Up()
		{
			// If CheckActorPackageRights returns 0, RAISERROR at severity 16 reports an error and
			// RETURN skips the DELETE. DeleteDocCertificate clears the dependent rows before the
			// Certificates row, so none of them keeps the deleted id.
			Execute.Sql(@"
ALTER PROCEDURE [dbo].[DeleteCertificate]
(
	@ActorID int,
	@PackageID int,
	@id int

)
AS

-- check rights
IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

-- insert record
DELETE FROM
	[dbo].[SSLCertificates]
WHERE
	[ID] = @id

RETURN
GO

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'DeleteDocCertificate')
DROP PROCEDURE dbo.DeleteDocCertificate
GO
CREATE PROCEDURE [dbo].[DeleteDocCertificate]	
(
	@Id int
)
AS
BEGIN
 	 DELETE FROM [dbo].[TaggedItems]
	 WHERE LinkedItemId = @Id
	 AND LinkedItemType = 1 

	 DELETE FROM [dbo].[AccessItems]
	 WHERE LinkedItemId = @Id
	 AND LinkedItemType = 1 

	 DELETE FROM [dbo].[CertificatesLog]
	 WHERE CertificateId = @Id
	 
	 DELETE FROM [dbo].[Certificates]
	 WHERE ID = @Id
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
