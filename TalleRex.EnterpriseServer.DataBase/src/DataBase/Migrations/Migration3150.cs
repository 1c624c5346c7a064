/*
 * Seven migrations move provider registrations and settings forward. One adds a per-provider flag
 * column and returns it from the provider lookup procedure, one seeds default virus-alert letter
 * settings for user 1, one deletes a service property everywhere, and four repoint provider rows
 * at new assemblies. The repointing UPDATEs match a row by provider name and its exact old
 * assembly-qualified type, plus display name in all but migration 3153, so rows already moved or
 * edited by hand keep their values and a rerun changes nothing. GO splits each script into batches
 * that run one after another.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3150, "#3822: Server Core - Microsoft DNS move to Core")]
    public class Migration3150 : Migration
    {
        /// <summary>
        /// ALTER PROCEDURE must begin its batch, hence the GO before it. Because no GO follows it,
        /// everything up to the end of the string becomes the procedure body, so any statement
        /// appended to this script would be stored inside GetProvider rather than run once.
        /// </summary>
        public override void Up()
        {
            // The information_schema check makes the ALTER TABLE skip on a rerun. NOT NULL with
            // DEFAULT 0 fills every existing row with 0, and only rows matched by the UPDATE
            // become 1. The GO after the ALTER is required because the UPDATE names the new
            // column, and SQL Server resolves columns of an existing table when the batch
            // compiles, before the ALTER would have run.
            this.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns  
 WHERE TABLE_NAME = 'Providers' AND COLUMN_NAME='UseLegacyServerByDefault')
	ALTER TABLE Providers ADD UseLegacyServerByDefault bit NOT NULL DEFAULT 0
GO
UPDATE Providers SET UseLegacyServerByDefault = 1 WHERE ProviderName = 'MicrosoftOnlineServices';
GO

ALTER PROCEDURE [dbo].[GetProvider]
(
	@ProviderID int
)
AS
SELECT
	ProviderID,
	GroupID,
	ProviderName,
	EditorControl,
	DisplayName,
	ProviderType,
    UseLegacyServerByDefault
FROM Providers
WHERE
	ProviderID = @ProviderID

RETURN
");
        }
        public override void Down()
        {
        }
    }

    /// <summary>
    /// Doubled quotes inside this C# verbatim string reach SQL as single double-quote characters,
    /// so HTML attributes arrive correctly quoted. Single quotes delimit the T-SQL literals, and
    /// none appear inside the letter bodies.
    /// </summary>
    [Migration(3151, "#3876: ClamAV - make latest version working")]
    public class Migration3151 : Migration
    {
        /// <summary>
        /// Each of the two SettingsName groups gets the same six properties (HtmlBody, Priority,
        /// Subject, From, CC, TextBody) under UserID 1. Each property has its own IF NOT EXISTS
        /// guard on UserID, SettingsName and PropertyName, so a value already present, whether
        /// seeded earlier or edited later, is kept and only missing properties are filled in.
        /// </summary>
        public override void Up()
        {
            // Each body is held in an nvarchar(2500) variable declared in the same batch as the
            // INSERT that reads it, since a GO ends a variable's scope; that is why every body has
            // its own DECLARE right before its guarded INSERT. A literal longer than 2500
            // characters would be cut to that length on assignment without an error.
            this.Execute.Sql(@"
DECLARE @AntiVirusAdminLetterHtmlBody nvarchar(2500)

Set @AntiVirusAdminLetterHtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title> Web site infected notification </title>
    <style type=""text/css"">

        .Summary {
                background-color: ##ffffff; padding: 5px; }
		.Summary.Header {
                padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
        .Summary A {
                    color: ##0153A4; }
        .Summary { font-family: Tahoma; font-size: 9pt; }
        .Summary H1 {
                            font-size: 1.7em; color: ##1F4978; border-bottom: dotted 3px ##efefef; }
        .Summary H2 {
                                font-size: 1.3em; color: ##1F4978; } 
        .Summary TABLE {
                                border: solid 1px ##e5e5e5; }
        .Summary TH,
               .Summary TD.Label {
                                    padding: 5px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; }
        .Summary TD { padding: 8px; font-size: 9pt; }
        .Summary UL LI { font-size: 1.1em; font-weight: bold; }
        .Summary UL UL LI { font-size: 0.9em; font-weight: normal; }
    </style>
</head>
<body>
<div class=""Summary"">
<div class=""Header"">
</div>
<h1>Web sites infected notification</h1>

<ad:if test= ""#user#"">
<p>
Hello #user.FirstName#,
</p>
</ad:if>

<p>
Web Sites:
#sites.Name#
are infected by antivirus. It will be stopped until pass Anti Virus check.
</p>

<p>
Best regards
</p>
</div>
</body>';

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName]= N'AntiVirusAdminLetter' AND [PropertyName]= N'HtmlBody' )
BEGIN
INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES (1, N'AntiVirusAdminLetter', N'HtmlBody', @AntiVirusAdminLetterHtmlBody)
END
GO


IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName]= N'AntiVirusAdminLetter' AND [PropertyName]= N'Priority' )
BEGIN
INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES (1, N'AntiVirusAdminLetter', N'Priority', N'Normal')
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName]= N'AntiVirusAdminLetter' AND [PropertyName]= N'Subject' )
BEGIN
INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES (1, N'AntiVirusAdminLetter', N'Subject', N'Web Site infected')
END
GO

IF NOT EXISTS(SELECT* FROM [dbo].[UserSettings] WHERE[UserID] = 1 AND[SettingsName]= N'AntiVirusAdminLetter' AND[PropertyName] = N'From' )
BEGIN
INSERT[dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'AntiVirusAdminLetter', N'From', N'support@HostingCompany.com')
END
GO

IF NOT EXISTS(SELECT * FROM[dbo].[UserSettings] WHERE[UserID] = 1 AND[SettingsName] = N'AntiVirusAdminLetter' AND[PropertyName] = N'CC')
BEGIN
INSERT[dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'AntiVirusAdminLetter', N'CC', N'support@HostingCompany.com')
END
GO

DECLARE @AntiVirusAdminLetterTextBody nvarchar(2500)

Set @AntiVirusAdminLetterTextBody = N'=========================================
   Web sites infected notification
=========================================

<ad:if test=""#user#"">
Hello #user.FirstName#,
</ad:if>

 Web Sites:
#sites.Name#
                are infected by antivirus. It will be stopped until pass Anti Virus check.

Best regards' 

IF NOT EXISTS(SELECT * FROM[dbo].[UserSettings] WHERE[UserID] = 1 AND[SettingsName] = N'AntiVirusAdminLetter' AND[PropertyName] = N'TextBody')
BEGIN
INSERT[dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'AntiVirusAdminLetter', N'TextBody', @AntiVirusAdminLetterTextBody)
END
GO

IF NOT EXISTS(SELECT* FROM [dbo].[UserSettings] WHERE[UserID] = 1 AND[SettingsName]= N'AntiVirusAccountLetter' AND[PropertyName] = N'From' )
BEGIN
INSERT[dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'AntiVirusAccountLetter', N'From', N'support@HostingCompany.com')
END
GO

IF NOT EXISTS(SELECT * FROM[dbo].[UserSettings] WHERE[UserID] = 1 AND[SettingsName] = N'AntiVirusAccountLetter' AND[PropertyName] = N'CC')
BEGIN
INSERT[dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'AntiVirusAccountLetter', N'CC', N'support@HostingCompany.com')
END
GO


DECLARE @AntiVirusAccountLetterHtmlBody nvarchar(2500)

Set @AntiVirusAccountLetterHtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title> Web site infected notification </title>
   
       <style type = ""text/css"">
    
        .Summary {
                background-color: ##ffffff; padding: 5px; }
		.Summary.Header {
                padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
        .Summary A {
                    color: ##0153A4; }
        .Summary { font-family: Tahoma; font-size: 9pt; }
        .Summary H1 {
                            font-size: 1.7em; color: ##1F4978; border-bottom: dotted 3px ##efefef; }
        .Summary H2 {
                                font-size: 1.3em; color: ##1F4978; } 
        .Summary TABLE {
                                border: solid 1px ##e5e5e5; }
        .Summary TH,
               .Summary TD.Label {
                                    padding: 5px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; }
        .Summary TD { padding: 8px; font-size: 9pt; }
        .Summary UL LI { font-size: 1.1em; font-weight: bold; }
        .Summary UL UL LI { font-size: 0.9em; font-weight: normal; }
    </style>
</head>
<body>
<div class=""Summary"">
<div class=""Header"">
</div>
<h1>Web site infected notification</h1>

<ad:if test= ""#user#"">
<p>
Hello #user.FirstName#,
</p>
</ad:if>

<p>
Web Site #sites.Name# infected by antivirus. It will be stopped until pass Anti Virus check.
</p>

<p>
Best regards
</p>
</div>
</body>';

IF NOT EXISTS (SELECT* FROM [dbo].[UserSettings] WHERE[UserID] = 1 AND[SettingsName]= N'AntiVirusAccountLetter' AND[PropertyName]= N'HtmlBody' )
BEGIN
INSERT[dbo].[UserSettings]
        ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'AntiVirusAccountLetter', N'HtmlBody', @AntiVirusAccountLetterHtmlBody)
END
GO

IF NOT EXISTS(SELECT* FROM [dbo].[UserSettings] WHERE[UserID] = 1 AND[SettingsName]= N'AntiVirusAccountLetter' AND[PropertyName]= N'Priority' )
BEGIN
INSERT[dbo].[UserSettings]
        ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'AntiVirusAccountLetter', N'Priority', N'Normal')
END
GO

IF NOT EXISTS(SELECT* FROM [dbo].[UserSettings] WHERE[UserID] = 1 AND[SettingsName]= N'AntiVirusAccountLetter' AND[PropertyName]= N'Subject' )
BEGIN
INSERT[dbo].[UserSettings]
        ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'AntiVirusAccountLetter', N'Subject', N'Web Site infected')
END
GO


DECLARE @AntiVirusAccountLetterTextBody nvarchar(2500)

Set @AntiVirusAccountLetterTextBody = N'=========================================
   Web site infected notification
=========================================

<ad:if test=""#user#"">
Hello #user.FirstName#,
</ad:if>

Web Site #sites.Name# infected by antivirus. It will be stopped until pass Anti Virus check.

Best regards'

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName]= N'AntiVirusAccountLetter' AND [PropertyName]= N'TextBody' )
BEGIN
INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES (1, N'AntiVirusAccountLetter', N'TextBody', @AntiVirusAccountLetterTextBody)
END
GO
            ");
        }
        public override void Down()
        {
        }
    }

    /// <summary>
    /// Removes the named property from every ServiceProperties row, whatever service it belongs to.
    /// Whether the name comparison ignores case depends on the column's collation.
    /// </summary>
    [Migration(3152, "Fix Microsoft Online Service settings issue")]
    public class Migration3152 : Migration
    {
        public override void Up()
        {
            // A second run finds nothing to delete, and a DELETE that affects zero rows still
            // succeeds.
            this.Execute.Sql(@"
delete from ServiceProperties where PropertyName='usecoreserverprovider'
GO
            ");
        }
        public override void Down()
        {
        }
    }

    [Migration(3153, "Server Core - move MailEnable provider to .NET Core")]
    public class Migration3153 : Migration
    {

        /// <summary>
        /// The existence check looks at provider name only, so a row already present under that
        /// name is never replaced by the fixed-ID insert.
        /// </summary>
        public override void Up()
        {
            // The INSERT already writes the new assembly-qualified type, so the UPDATE after it
            // only changes a pre-existing row whose type still names the old assembly. In 'Type,
            // Assembly' the text before the comma is the .NET type name and stays the same; only
            // the assembly after it gains the Core segment. A row holding any other type value is
            // left alone.
            this.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderName] = 'MailEnable')
BEGIN
INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery]) VALUES(4, 4, N'MailEnable', N'MailEnable Server 1.x - 10.x', N'TalleRex.Providers.Mail.MailEnable, TalleRex.Providers.Core.Mail.MailEnable', N'MailEnable', NULL)
END
GO
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Mail.MailEnable, TalleRex.Providers.Core.Mail.MailEnable' WHERE [ProviderName] = 'MailEnable' AND [ProviderType] = 'TalleRex.Providers.Mail.MailEnable, TalleRex.Providers.Mail.MailEnable'
GO
");
        }
        public override void Down()
        {
        }
    }

    /// <summary>
    /// Repoints twelve provider rows, six under each provider name, from the old database assembly
    /// to its Core counterpart.
    /// </summary>
    [Migration(3154, "Server Core - move MySQL provider to .NET Core")]
    public class Migration3154 : Migration
    {
        public override void Up()
        {
            // Each UPDATE pins one row by name, display name and exact old type. For example, 'X,
            // TalleRex.Providers.Database.Y' becomes 'X, TalleRex.Providers.Core.Database.Y' with
            // X unchanged. A row whose display name differs even slightly, or whose type was
            // already changed, matches nothing and keeps its value. Each IF EXISTS wrapper only
            // skips its block when no row carries that provider name.
            this.Execute.Sql(@"
IF EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderName] = 'MySQL')
BEGIN
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Database.MySqlServer50, TalleRex.Providers.Core.Database.MySQL' WHERE [ProviderName] = 'MySQL' AND [DisplayName] = 'MySQL Server 5.0' AND [ProviderType] = 'TalleRex.Providers.Database.MySqlServer50, TalleRex.Providers.Database.MySQL'
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Database.MySqlServer51, TalleRex.Providers.Core.Database.MySQL' WHERE [ProviderName] = 'MySQL' AND [DisplayName] = 'MySQL Server 5.1' AND [ProviderType] = 'TalleRex.Providers.Database.MySqlServer51, TalleRex.Providers.Database.MySQL'
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Database.MySqlServer55, TalleRex.Providers.Core.Database.MySQL' WHERE [ProviderName] = 'MySQL' AND [DisplayName] = 'MySQL Server 5.5' AND [ProviderType] = 'TalleRex.Providers.Database.MySqlServer55, TalleRex.Providers.Database.MySQL'
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Database.MySqlServer56, TalleRex.Providers.Core.Database.MySQL' WHERE [ProviderName] = 'MySQL' AND [DisplayName] = 'MySQL Server 5.6' AND [ProviderType] = 'TalleRex.Providers.Database.MySqlServer56, TalleRex.Providers.Database.MySQL'
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Database.MySqlServer57, TalleRex.Providers.Core.Database.MySQL' WHERE [ProviderName] = 'MySQL' AND [DisplayName] = 'MySQL Server 5.7' AND [ProviderType] = 'TalleRex.Providers.Database.MySqlServer57, TalleRex.Providers.Database.MySQL'
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Database.MySqlServer80, TalleRex.Providers.Core.Database.MySQL' WHERE [ProviderName] = 'MySQL' AND [DisplayName] = 'MySQL Server 8.x' AND [ProviderType] = 'TalleRex.Providers.Database.MySqlServer80, TalleRex.Providers.Database.MySQL'
END
GO
IF EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderName] = 'MySQLUnix')
BEGIN
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Database.MySqlServer50Unix, TalleRex.Providers.Core.Database.MySQL' WHERE [ProviderName] = 'MySQLUnix' AND [DisplayName] = 'MySQL Server 5.0 on Unix' AND [ProviderType] = 'TalleRex.Providers.Database.MySqlServer50Unix, TalleRex.Providers.Database.MySQL'
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Database.MySqlServer51Unix, TalleRex.Providers.Core.Database.MySQL' WHERE [ProviderName] = 'MySQLUnix' AND [DisplayName] = 'MySQL Server 5.1 on Unix' AND [ProviderType] = 'TalleRex.Providers.Database.MySqlServer51Unix, TalleRex.Providers.Database.MySQL'
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Database.MySqlServer55Unix, TalleRex.Providers.Core.Database.MySQL' WHERE [ProviderName] = 'MySQLUnix' AND [DisplayName] = 'MySQL Server 5.5 on Unix' AND [ProviderType] = 'TalleRex.Providers.Database.MySqlServer55Unix, TalleRex.Providers.Database.MySQL'
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Database.MySqlServer56Unix, TalleRex.Providers.Core.Database.MySQL' WHERE [ProviderName] = 'MySQLUnix' AND [DisplayName] = 'MySQL Server 5.6 on Unix' AND [ProviderType] = 'TalleRex.Providers.Database.MySqlServer56Unix, TalleRex.Providers.Database.MySQL'
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Database.MySqlServer57Unix, TalleRex.Providers.Core.Database.MySQL' WHERE [ProviderName] = 'MySQLUnix' AND [DisplayName] = 'MySQL Server 5.7 on Unix' AND [ProviderType] = 'TalleRex.Providers.Database.MySqlServer57Unix, TalleRex.Providers.Database.MySQL'
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Database.MySqlServer80Unix, TalleRex.Providers.Core.Database.MySQL' WHERE [ProviderName] = 'MySQLUnix' AND [DisplayName] = 'MySQL Server 8.x on Unix' AND [ProviderType] = 'TalleRex.Providers.Database.MySqlServer80Unix, TalleRex.Providers.Database.MySQL'
END
GO
");
        }
        public override void Down()
        {
        }
    }

    /// <summary>
    /// Moves provider types to Core assemblies in the same way: five UPDATEs in the first guarded
    /// block and one in the second.
    /// </summary>
    [Migration(3155, "Server Core - move Microsoft SQL provider to .NET Core")]
    public class Migration3155 : Migration
    {
        public override void Up()
        {
            // The second block's old and new assembly names follow a different pattern from the
            // first block's, so each old value has to be copied exactly. A misspelling leaves the
            // row unmoved with no error, because an UPDATE that matches no rows still succeeds.
            this.Execute.Sql(@"
IF EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderName] = 'MsSQL')
BEGIN
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Database.MsSqlServer2012, TalleRex.Providers.Core.Database.SqlServer' WHERE [ProviderName] = 'MsSQL' AND [DisplayName] = 'Microsoft SQL Server 2012' AND [ProviderType] = 'TalleRex.Providers.Database.MsSqlServer2012, TalleRex.Providers.Database.SqlServer'
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Database.MsSqlServer2014, TalleRex.Providers.Core.Database.SqlServer' WHERE [ProviderName] = 'MsSQL' AND [DisplayName] = 'Microsoft SQL Server 2014' AND [ProviderType] = 'TalleRex.Providers.Database.MsSqlServer2014, TalleRex.Providers.Database.SqlServer'
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Database.MsSqlServer2016, TalleRex.Providers.Core.Database.SqlServer' WHERE [ProviderName] = 'MsSQL' AND [DisplayName] = 'Microsoft SQL Server 2016' AND [ProviderType] = 'TalleRex.Providers.Database.MsSqlServer2016, TalleRex.Providers.Database.SqlServer'
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Database.MsSqlServer2017, TalleRex.Providers.Core.Database.SqlServer' WHERE [ProviderName] = 'MsSQL' AND [DisplayName] = 'Microsoft SQL Server 2017' AND [ProviderType] = 'TalleRex.Providers.Database.MsSqlServer2017, TalleRex.Providers.Database.SqlServer'
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Database.MsSqlServer2019, TalleRex.Providers.Core.Database.SqlServer' WHERE [ProviderName] = 'MsSQL' AND [DisplayName] = 'Microsoft SQL Server 2019' AND [ProviderType] = 'TalleRex.Providers.Database.MsSqlServer2019, TalleRex.Providers.Database.SqlServer'
END
GO
IF EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderName] = 'MsSQLUnix')
BEGIN
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Database.SqlServer2017Unix, TalleRex.Providers.Core.Database.MsSQL' WHERE [ProviderName] = 'MsSQLUnix' AND [DisplayName] = 'Microsoft SQL Server 2017 on Unix' AND [ProviderType] = 'TalleRex.Providers.Database.SqlServer2017Unix, TalleRex.Providers.Database.MsSQL'
END
GO
");
        }
        public override void Down()
        {
        }
    }

    [Migration(3156, "Server Core - move AwStats provider to .NET Core")]
    public class Migration3156 : Migration
    {
        public override void Up()
        {
            // A single row, picked by provider name, display name and its old type, gets the Core
            // assembly. A rerun finds no row with the old type and changes nothing.
            this.Execute.Sql(@"
IF EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderName] = 'AWStats')
BEGIN
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Statistics.AWStats, TalleRex.Providers.Core.Statistics.AWStats' WHERE [ProviderName] = 'AWStats' AND [DisplayName] = 'AWStats Statistics Service' AND [ProviderType] = 'TalleRex.Providers.Statistics.AWStats, TalleRex.Providers.Statistics.AWStats'
END
GO
");
        }
        public override void Down()
        {
        }
    }
}
