using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Recreates UpdateStorageSpaceFolderUncPath so that it stores UncPath encrypted with
    /// CYNEDEXEncryptString.
    /// </summary>
    [Migration(2125, "Email Security Route. Extended by Display Name")]
    public class Migration2125 : Migration
    {
        public override void Down() => throw new NotImplementedException();

        public override void Up()
        {
            // The UPDATE sits between OpenCYNEDEXKey and CloseCYNEDEXKey because the encryption call
            // runs inside that window.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type ='P' AND name ='UpdateStorageSpaceFolderUncPath')
DROP PROCEDURE UpdateStorageSpaceFolderUncPath
GO
CREATE PROCEDURE UpdateStorageSpaceFolderUncPath
(
	@ID INT,
	@UncPath varchar(max)
)
AS
EXEC OpenCYNEDEXKey

	UPDATE [StorageSpaceFolders]
	SET 
		[UncPath] = dbo.CYNEDEXEncryptString(@UncPath)
	WHERE ID = @ID
	
EXEC CloseCYNEDEXKey
GO
");
        }
    }
}
