/*
 * Adds a WordpressUrlRewriteRules property to the WebPolicy settings of user 1, holding an IIS URL
 * Rewrite rule set, unless that property already exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3183, "#3333: WordPress - new tab for Website page")]
    public class Migration3183 : Migration
    {
        public override void Up()
        {
            // The rule sends any request whose path is neither an existing file nor an existing
            // directory to index.php. Doubled quotes in the C# verbatim string become plain double
            // quotes in the SQL literal.
            Execute.Sql(@"
                IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName]= N'WebPolicy' 
AND [PropertyName]= N'WordpressUrlRewriteRules' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) 
	VALUES (1, N'WebPolicy', N'WordpressUrlRewriteRules', '<rewrite>
<rules>
<rule name=""Main Rule"" stopProcessing=""true"">
<match url="".*"" />
<conditions logicalGrouping=""MatchAll"">
<add input=""{REQUEST_FILENAME}"" matchType=""IsFile"" negate=""true"" />
<add input=""{REQUEST_FILENAME}"" matchType=""IsDirectory"" negate=""true"" />
</conditions>
<action type=""Rewrite"" url=""index.php"" />
</rule>
</rules>
</rewrite>')
END
GO

            ");
        }

        public override void Down()
        {
        }
    }
}
