/*
 * Adds back a series of SmarterMail provider rows to Providers, one block per version, and skips
 * each block if a row with the same ProviderType string already exists. All rows share GroupID 4,
 * the SmarterMail100 editor control and UseLegacyServerByDefault set to 1, so they differ only in
 * name, display name and type. Because every block checks before it inserts, running the script
 * again adds nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4109, "#10895: [Settings - Server Provider] Bulk Removal of Legacy Service Providers : recover used legacy")]
public class Migration4109 : Migration
{
	public override void Up()
	{
		// Each new ID is max(ProviderID) + 1, read just before its own insert, so IDs are given
		// out in block order and do not collide. For example, if the highest ID is 120 and none of
		// the types exist, SmarterMail2 gets 121, SmarterMail3 gets 122, and so on up to
		// SmarterMail15 at 127. If SmarterMail5 already exists, it is skipped and SmarterMail6
		// takes 123. The match uses the full ProviderType string including the assembly name, so a
		// row with a different assembly part does not count as present.
		Execute.Sql(@"
declare @ProviderID int

if not exists(select 1 from Providers where [ProviderType] = 'TalleRex.Providers.Mail.SmarterMail2, TalleRex.Providers.Mail.SmarterMail')
begin
	select @ProviderID = max(ProviderID) + 1 from Providers
	insert Providers ([ProviderID] ,[GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [UseLegacyServerByDefault])
	values (@ProviderID, 4, 'SmarterMail2', 'SmarterMail2+', 'TalleRex.Providers.Mail.SmarterMail2, TalleRex.Providers.Mail.SmarterMail', 'SmarterMail100', 1)
end

if not exists(select 1 from Providers where [ProviderType] = 'TalleRex.Providers.Mail.SmarterMail3, TalleRex.Providers.Mail.SmarterMail')
begin
	select @ProviderID = max(ProviderID) + 1 from Providers
	insert Providers ([ProviderID] ,[GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [UseLegacyServerByDefault])
	values (@ProviderID, 4, 'SmarterMail3', 'SmarterMail3+', 'TalleRex.Providers.Mail.SmarterMail3, TalleRex.Providers.Mail.SmarterMail', 'SmarterMail100', 1)
end

if not exists(select 1 from Providers where [ProviderType] = 'TalleRex.Providers.Mail.SmarterMail5, TalleRex.Providers.Mail.SmarterMail')
begin
	select @ProviderID = max(ProviderID) + 1 from Providers
	insert Providers ([ProviderID] ,[GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [UseLegacyServerByDefault])
	values (@ProviderID, 4, 'SmarterMail5', 'SmarterMail5+', 'TalleRex.Providers.Mail.SmarterMail5, TalleRex.Providers.Mail.SmarterMail', 'SmarterMail100', 1)
end

if not exists(select 1 from Providers where [ProviderType] = 'TalleRex.Providers.Mail.SmarterMail6, TalleRex.Providers.Mail.SmarterMail')
begin
	select @ProviderID = max(ProviderID) + 1 from Providers
	insert Providers ([ProviderID] ,[GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [UseLegacyServerByDefault])
	values (@ProviderID, 4, 'SmarterMail6', 'SmarterMail6+', 'TalleRex.Providers.Mail.SmarterMail6, TalleRex.Providers.Mail.SmarterMail', 'SmarterMail100', 1)
end

if not exists(select 1 from Providers where [ProviderType] = 'TalleRex.Providers.Mail.SmarterMail7, TalleRex.Providers.Mail.SmarterMail')
begin
	select @ProviderID = max(ProviderID) + 1 from Providers
	insert Providers ([ProviderID] ,[GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [UseLegacyServerByDefault])
	values (@ProviderID, 4, 'SmarterMail7', 'SmarterMail7+', 'TalleRex.Providers.Mail.SmarterMail7, TalleRex.Providers.Mail.SmarterMail', 'SmarterMail100', 1)
end

if not exists(select 1 from Providers where [ProviderType] = 'TalleRex.Providers.Mail.SmarterMail9, TalleRex.Providers.Mail.SmarterMail')
begin
	select @ProviderID = max(ProviderID) + 1 from Providers
	insert Providers ([ProviderID] ,[GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [UseLegacyServerByDefault])
	values (@ProviderID, 4, 'SmarterMail9', 'SmarterMail9+', 'TalleRex.Providers.Mail.SmarterMail9, TalleRex.Providers.Mail.SmarterMail', 'SmarterMail100', 1)
end

if not exists(select 1 from Providers where [ProviderType] = 'TalleRex.Providers.Mail.SmarterMail10, TalleRex.Providers.Mail.SmarterMail')
begin
	select @ProviderID = max(ProviderID) + 1 from Providers
	insert Providers ([ProviderID] ,[GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [UseLegacyServerByDefault])
	values (@ProviderID, 4, 'SmarterMail10', 'SmarterMail10+', 'TalleRex.Providers.Mail.SmarterMail10, TalleRex.Providers.Mail.SmarterMail', 'SmarterMail100', 1)
end

if not exists(select 1 from Providers where [ProviderType] = 'TalleRex.Providers.Mail.SmarterMail15, TalleRex.Providers.Mail.SmarterMail')
begin
	select @ProviderID = max(ProviderID) + 1 from Providers
	insert Providers ([ProviderID] ,[GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [UseLegacyServerByDefault])
	values (@ProviderID, 4, 'SmarterMail15', 'SmarterMail15+', 'TalleRex.Providers.Mail.SmarterMail15, TalleRex.Providers.Mail.SmarterMail', 'SmarterMail100', 1)
end
");
	}

    public override void Down()
    {
    }
}
