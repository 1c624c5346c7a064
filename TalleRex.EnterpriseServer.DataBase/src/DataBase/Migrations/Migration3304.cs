/*
 * Renames FileZilla provider 26 to FileZilla09 with a FileZilla09 provider type. It then adds
 * provider 121, FileZilla10, for FileZilla FTP Server 1.x, in the same group 3 and with the same
 * editor control.
 */
using FluentMigrator;
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3304, "Add support for FileZilla 1.x")]
    public class Migration3304 : Migration
    {
        public override void Up()
        {
            // The rename matches every original column value, so a row that was already renamed or
            // edited is left alone. The insert is skipped when row 121 exists, so running the
            // script again changes nothing.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderID]='26' AND [GroupID]='3' AND [ProviderName]='FileZilla' AND [DisplayName]='FileZilla FTP Server 0.9' AND [ProviderType]='TalleRex.Providers.FTP.FileZilla, TalleRex.Providers.FTP.FileZilla' AND [EditorControl]='FileZilla')
BEGIN
	UPDATE [dbo].[Providers]
	SET [ProviderName]=N'FileZilla09', [ProviderType]=N'TalleRex.Providers.FTP.FileZilla09, TalleRex.Providers.FTP.FileZilla'
	WHERE [ProviderID]='26' AND [GroupID]='3' AND [ProviderName]='FileZilla' AND [DisplayName]='FileZilla FTP Server 0.9' AND [ProviderType]='TalleRex.Providers.FTP.FileZilla, TalleRex.Providers.FTP.FileZilla' AND [EditorControl]='FileZilla'
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderID]='121' AND [GroupID]='3' AND [ProviderName]='FileZilla10' AND [DisplayName]='FileZilla FTP Server 1.x')
BEGIN
	INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery])
	VALUES (121, 3, N'FileZilla10', N'FileZilla FTP Server 1.x', N'TalleRex.Providers.FTP.FileZilla10, TalleRex.Providers.FTP.FileZilla', N'FileZilla', NULL)
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
