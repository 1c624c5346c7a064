using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations._2026
{
    /// <summary>
    /// Strips embedded <c>&lt;style&gt;</c> blocks and empty <c>&lt;title&gt;</c>
    /// blocks from existing HtmlBody mail template overrides stored in
    /// UserSettings for UserID = 1.
    ///
    /// A <c>&lt;title&gt;…&lt;/title&gt;</c> block is removed only when its
    /// trimmed contents are empty, and the whole block is spliced out rather
    /// than just the opening tag. Leading spaces, tabs, CR and LF are then
    /// trimmed from the result, and only rows that actually change are updated.
    /// </summary>
    [Migration(
        4736L,
        "Strip embedded <title> and <style> blocks from saved HtmlBody mail template overrides in UserSettings")]
    public class Migration4736 : FluentMigrator.Migration
    {
        #region Members

        public override void Up()
        {
            // Only the first <style block and the first <title> block in each row are examined;
            // any later ones stay. The +8 and +7 offsets are the lengths of '</style>' or
            // '</title>' and of '<title>'. Example: '<title> </title>\r\n<p>x</p>' has blank title
            // text, which leaves '\r\n<p>x</p>', and the trim step turns that into '<p>x</p>'. A
            // value made only of whitespace becomes an empty string. Casting to NVARCHAR(MAX) lets
            // the string functions and the final comparison work on PropertyValue.
            Execute.Sql(@"
WITH Casted AS (
    SELECT  [UserID],
            [SettingsName],
            [PropertyName],
            CAST([PropertyValue] AS NVARCHAR(MAX)) AS [Val]
    FROM    [dbo].[UserSettings]
    WHERE   [UserID]       = 1
      AND   [PropertyName] = N'HtmlBody'
),
StyleStripped AS (
    SELECT  [UserID], [SettingsName], [PropertyName],
            CASE
                WHEN CHARINDEX(N'<style', [Val]) > 0
                THEN LEFT([Val], CHARINDEX(N'<style', [Val]) - 1)
                     + LTRIM(SUBSTRING([Val], CHARINDEX(N'</style>', [Val]) + 8, LEN([Val])))
                ELSE [Val]
            END AS [Val]
    FROM    Casted
),
TitleStripped AS (
    SELECT  [UserID], [SettingsName], [PropertyName],
            CASE
                WHEN CHARINDEX(N'<title>', [Val]) > 0
                 AND LTRIM(RTRIM(SUBSTRING(
                         [Val],
                         CHARINDEX(N'<title>', [Val]) + 7,
                         CHARINDEX(N'</title>', [Val]) - CHARINDEX(N'<title>', [Val]) - 7
                     ))) = N''
                THEN LEFT([Val], CHARINDEX(N'<title>', [Val]) - 1)
                     + LTRIM(SUBSTRING([Val], CHARINDEX(N'</title>', [Val]) + 8, LEN([Val])))
                ELSE [Val]
            END AS [Val]
    FROM    StyleStripped
),
-- LTRIM only strips ASCII space (char 32); use PATINDEX to also strip CR, LF, and tab
Trimmed AS (
    SELECT  [UserID], [SettingsName], [PropertyName],
            CASE
                WHEN PATINDEX(N'%[^ ' + CHAR(9) + CHAR(10) + CHAR(13) + N']%', [Val]) > 0
                THEN SUBSTRING(
                         [Val],
                         PATINDEX(N'%[^ ' + CHAR(9) + CHAR(10) + CHAR(13) + N']%', [Val]),
                         LEN([Val])
                     )
                ELSE N''
            END AS [Val]
    FROM    TitleStripped
)
UPDATE u
SET    [PropertyValue] = t.[Val]
FROM   [dbo].[UserSettings] u
INNER JOIN Trimmed t
   ON t.[UserID]       = u.[UserID]
  AND t.[SettingsName] = u.[SettingsName]
  AND t.[PropertyName] = u.[PropertyName]
WHERE  t.[Val] <> CAST(u.[PropertyValue] AS NVARCHAR(MAX));
");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }

        #endregion Members
    }
}
