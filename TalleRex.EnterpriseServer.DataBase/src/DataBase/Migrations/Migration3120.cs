/*
 * Registers statistics providers and their default settings by running one T-SQL script when the
 * migration is applied. The script first makes the resource group named Statistics visible. It
 * then inserts four provider rows, all with GroupID 8, each followed by default property rows
 * keyed by that provider's ProviderID. Every insert sits behind an IF NOT EXISTS check, so running
 * the script again adds nothing already present and leaves stored values as they are. Provider 8
 * gets six properties, and providers 10, 31 and 62 each get the same eleven property names with
 * identical values.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// FluentMigrator applies migrations in ascending version order and records each version it has
	/// run. Version 3120 therefore runs before 3121 and is skipped once it has been recorded.
	/// </summary>
	[Migration(3120, "Add Statistics providers")]
	public class Migration3120 : Migration
	{
		/// <summary>
		/// The whole script goes to Execute.Sql in one call, and the GO lines mark the batch
		/// boundaries between the guarded statements. A provider row's guard matches ProviderID,
		/// GroupID and ProviderName together. A property row's guard matches only ProviderID and
		/// PropertyName, so a property already stored for that provider keeps its current value,
		/// whatever it is. The rows for ProviderID 10, 31 and 62 share ProviderName and
		/// EditorControl. They differ in DisplayName and in the assembly-qualified ProviderType
		/// ("Type, Assembly"), and 31 and 62 name different types in the same assembly as 10.
		/// </summary>
		public override void Up()
		{
			// This is a C# verbatim string, so backslashes in paths such as
			// %SYSTEMDRIVE%\AWStats\data pass through unchanged and each doubled quote becomes
			// one. For example, ""/cgi-bin"" reaches SQL Server as "/cgi-bin", which is an
			// ordinary character inside an N'...' literal. The ConfigFileTemplate value spans
			// several lines, and those line breaks are stored as part of it. Tokens such as
			// [DOMAIN_NAME], [LOGS_FOLDER], [site_id] and %SYSTEMDRIVE% are stored as literal
			// text, and nothing here substitutes them. The UPDATE touches a Statistics group only
			// while its ShowGroup is 0, and if no such group exists nothing changes.
			Execute.Sql(@"
--Show Statistics resource group
IF EXISTS (SELECT * FROM [dbo].[ResourceGroups] WHERE  [GroupName] = 'Statistics' AND [ShowGroup] = 0)
	UPDATE ResourceGroups SET ShowGroup = 1 WHERE GroupName = 'Statistics' AND ShowGroup = 0;
GO

-- AWStats
IF NOT EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderID] = 8 AND [GroupID] = 8 AND [ProviderName] = 'AWStats')
	INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery]) VALUES (8, 8, N'AWStats', N'AWStats Statistics Service', N'TalleRex.Providers.Statistics.AWStats, TalleRex.Providers.Statistics.AWStats', N'AWStats', NULL);
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 8 AND [PropertyName] = 'AwStatsFolder')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (8, N'AwStatsFolder', N'%SYSTEMDRIVE%\AWStats\wwwroot\cgi-bin');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 8 AND [PropertyName] = 'BatchFileName')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (8, N'BatchFileName', N'UpdateStats.bat');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 8 AND [PropertyName] = 'BatchLineTemplate')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (8, N'BatchLineTemplate', N'%SYSTEMDRIVE%\perl\bin\perl.exe awstats.pl config=[DOMAIN_NAME] -update');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 8 AND [PropertyName] = 'ConfigFileName')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (8, N'ConfigFileName', N'awstats.[DOMAIN_NAME].conf');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 8 AND [PropertyName] = 'ConfigFileTemplate')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (8, N'ConfigFileTemplate', N'LogFormat = ""%time2 %other %other %other %method %url %other %other %logname %host %other %ua %other %referer %other %code %other %other %bytesd %other %other""
LogSeparator = "" ""
DNSLookup = 2
DirCgi = ""/cgi-bin""
DirIcons = ""/icon""
AllowFullYearView=3
AllowToUpdateStatsFromBrowser = 0
UseFramesWhenCGI = 1
ShowFlagLinks = ""en fr de it nl es""
LogFile = ""[LOGS_FOLDER]\ex%YY-3%MM-3%DD-3.log""
DirData = ""%SYSTEMDRIVE%\AWStats\data""
SiteDomain = ""[DOMAIN_NAME]""
HostAliases = [DOMAIN_ALIASES]');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 8 AND [PropertyName] = 'StatisticsURL')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (8, N'StatisticsURL', N'http://127.0.0.1/AWStats/cgi-bin/awstats.pl?config=[domain_name]');
GO

-- SmarterStats 3.x
IF NOT EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderID] = 10 AND [GroupID] = 8 AND [ProviderName] = 'SmarterStats')
	INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery]) VALUES (10, 8, N'SmarterStats', N'SmarterStats 3.x', N'TalleRex.Providers.Statistics.SmarterStats, TalleRex.Providers.Statistics.SmarterStats', N'SmarterStats', NULL);
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 10 AND [PropertyName] = 'LogDeleteDays')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (10, N'LogDeleteDays', N'0');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 10 AND [PropertyName] = 'LogFormat')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (10, N'LogFormat', N'W3Cex');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 10 AND [PropertyName] = 'LogWildcard')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (10, N'LogWildcard', N'*.log');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 10 AND [PropertyName] = 'Password')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (10, N'Password', N'');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 10 AND [PropertyName] = 'ServerID')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (10, N'ServerID', N'1');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 10 AND [PropertyName] = 'SmarterLogDeleteMonths')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (10, N'SmarterLogDeleteMonths', N'0');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 10 AND [PropertyName] = 'SmarterLogsPath')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (10, N'SmarterLogsPath', N'%SYSTEMDRIVE%\SmarterLogs');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 10 AND [PropertyName] = 'SmarterUrl')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (10, N'SmarterUrl', N'http://127.0.0.1:9999/services');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 10 AND [PropertyName] = 'StatisticsURL')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (10, N'StatisticsURL', N'http://127.0.0.1:9999/Login.aspx?txtSiteID=[site_id]&txtUser=[Username]&txtPass=[password]&shortcutLink=autologin');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 10 AND [PropertyName] = 'TimeZoneID')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (10, N'TimeZoneID', N'27');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 10 AND [PropertyName] = 'Username')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (10, N'Username', N'Admin');
GO

-- SmarterStats 4.x
IF NOT EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderID] = 31 AND [GroupID] = 8 AND [ProviderName] = 'SmarterStats')
	INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery]) VALUES (31, 8, N'SmarterStats', N'SmarterStats 4.x', N'TalleRex.Providers.Statistics.SmarterStats4, TalleRex.Providers.Statistics.SmarterStats', N'SmarterStats', NULL);
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 31 AND [PropertyName] = 'LogDeleteDays')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (31, N'LogDeleteDays', N'0');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 31 AND [PropertyName] = 'LogFormat')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (31, N'LogFormat', N'W3Cex');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 31 AND [PropertyName] = 'LogWildcard')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (31, N'LogWildcard', N'*.log');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 31 AND [PropertyName] = 'Password')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (31, N'Password', N'');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 31 AND [PropertyName] = 'ServerID')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (31, N'ServerID', N'1');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 31 AND [PropertyName] = 'SmarterLogDeleteMonths')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (31, N'SmarterLogDeleteMonths', N'0');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 31 AND [PropertyName] = 'SmarterLogsPath')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (31, N'SmarterLogsPath', N'%SYSTEMDRIVE%\SmarterLogs');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 31 AND [PropertyName] = 'SmarterUrl')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (31, N'SmarterUrl', N'http://127.0.0.1:9999/services');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 31 AND [PropertyName] = 'StatisticsURL')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (31, N'StatisticsURL', N'http://127.0.0.1:9999/Login.aspx?txtSiteID=[site_id]&txtUser=[Username]&txtPass=[password]&shortcutLink=autologin');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 31 AND [PropertyName] = 'TimeZoneID')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (31, N'TimeZoneID', N'27');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 31 AND [PropertyName] = 'Username')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (31, N'Username', N'Admin');
GO

-- SmarterStats 5.x
IF NOT EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderID] = 62 AND [GroupID] = 8 AND [ProviderName] = 'SmarterStats')
	INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery]) VALUES (62, 8, N'SmarterStats', N'SmarterStats 5.x +', N'TalleRex.Providers.Statistics.SmarterStats5, TalleRex.Providers.Statistics.SmarterStats', N'SmarterStats', NULL);
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 62 AND [PropertyName] = 'LogDeleteDays')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (62, N'LogDeleteDays', N'0');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 62 AND [PropertyName] = 'LogFormat')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (62, N'LogFormat', N'W3Cex');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 62 AND [PropertyName] = 'LogWildcard')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (62, N'LogWildcard', N'*.log');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 62 AND [PropertyName] = 'Password')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (62, N'Password', N'');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 62 AND [PropertyName] = 'ServerID')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (62, N'ServerID', N'1');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 62 AND [PropertyName] = 'SmarterLogDeleteMonths')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (62, N'SmarterLogDeleteMonths', N'0');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 62 AND [PropertyName] = 'SmarterLogsPath')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (62, N'SmarterLogsPath', N'%SYSTEMDRIVE%\SmarterLogs');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 62 AND [PropertyName] = 'SmarterUrl')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (62, N'SmarterUrl', N'http://127.0.0.1:9999/services');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 62 AND [PropertyName] = 'StatisticsURL')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (62, N'StatisticsURL', N'http://127.0.0.1:9999/Login.aspx?txtSiteID=[site_id]&txtUser=[Username]&txtPass=[password]&shortcutLink=autologin');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 62 AND [PropertyName] = 'TimeZoneID')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (62, N'TimeZoneID', N'27');
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 62 AND [PropertyName] = 'Username')
	INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (62, N'Username', N'Admin');
GO
");
		}

		public override void Down()
		{
		}

	}
}
