/*
 * Registers a mail provider row with ProviderID 69 in group 4, with its .NET type name and editor
 * control name. The insert is skipped when a provider with the same ProviderName already exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3343, "#10230: SmarterMail provider")]
public class Migration3343 : Migration
{
    public override void Up()
    {
        // ProviderType holds the type name and then the assembly name, separated by a comma.
        Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderName] = 'SmarterMail8580')
BEGIN
INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery]) VALUES(69, 4, N'SmarterMail8580', N'SmarterMail 8580+', N'TalleRex.Providers.Mail.SmarterMail8580, TalleRex.Providers.Mail.SmarterMail', N'SmarterMail100', NULL)
END
GO
");
    }

    public override void Down()
    {
        throw new System.NotSupportedException();
    }
}
