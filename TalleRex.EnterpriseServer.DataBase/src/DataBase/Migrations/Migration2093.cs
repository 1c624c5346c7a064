#if NETCOREAPP
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2093, "Insert default Photos policy settings")]
    public class Migration2093 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
                IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName]= N'AzureBlobConnectionPolicy' 
AND [PropertyName]= N'DocumentationAzureBlobConnection' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) 
	VALUES (1, N'AzureBlobConnectionPolicy', N'DocumentationAzureBlobConnection', N'')
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName]= N'AzureBlobConnectionPolicy' 
AND [PropertyName]= N'DocumentationEnablePhotos' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) 
	VALUES (1, N'AzureBlobConnectionPolicy', N'DocumentationEnablePhotos', 'false')
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName]= N'AzureBlobConnectionPolicy' 
AND [PropertyName]= N'DocumentationPhotosAvailableHours' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) 
	VALUES (1, N'AzureBlobConnectionPolicy', N'DocumentationPhotosAvailableHours', '1')
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName]= N'PhotosSystemAlbums' 
AND [PropertyName]= N'DocumentationSystemAlbum_Servers' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) 
	VALUES (1, N'PhotosSystemAlbums', N'DocumentationSystemAlbum_Servers', 'Servers')
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName]= N'PhotosSystemAlbums' 
AND [PropertyName]= N'DocumentationSystemAlbum_Infrastructure' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) 
	VALUES (1, N'PhotosSystemAlbums', N'DocumentationSystemAlbum_Infrastructure', 'Infrastructure')
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName]= N'PhotosSystemAlbums' 
AND [PropertyName]= N'DocumentationSystemAlbum_Computers' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) 
	VALUES (1, N'PhotosSystemAlbums', N'DocumentationSystemAlbum_Computers', 'Computers')
END
GO
            ");
        }

        public override void Down()
        {
        }
    }
}
#endif
