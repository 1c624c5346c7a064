/*
 * Rewrites every stored list of URL rewrite rules in place, meaning UserSettings rows with
 * SettingsName 'WebPolicy' and PropertyName 'UrlRewriteRules'. It walks them one row at a time
 * through a cursor and updates the current row. Each JSON array is rebuilt element by element with
 * its numeric codes remapped.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4081, "#11000: Update json according to new enum values")]
    public class Migration4081 : Migration
    {
        public override void Up()
        {
            // ActionType 0 and 1 swap, and RedirectType 0, 1, 2 and 3 become 301, 302, 303 and
            // 307, so {"ActionType":0,"RedirectType":1} becomes
            // {"ActionType":1,"RedirectType":302}. Other values pass through as integers. Ordering
            // by the array index keeps element order, STUFF drops the leading comma, and an empty
            // array stays []. Running this twice would swap ActionType back.
            Execute.Sql(@"
DECLARE @PropertyValue NVARCHAR(MAX);

DECLARE cursorUpdate CURSOR FOR
SELECT PropertyValue
FROM dbo.UserSettings
WHERE SettingsName = 'WebPolicy' AND PropertyName = 'UrlRewriteRules';

OPEN cursorUpdate;
FETCH NEXT FROM cursorUpdate INTO @PropertyValue;

WHILE @@FETCH_STATUS = 0
BEGIN
    SET @PropertyValue =
        '[' + ISNULL(STUFF((
            SELECT ',' +
                JSON_MODIFY(
                    JSON_MODIFY(
                        e.value,
                        '$.ActionType',
                        CASE JSON_VALUE(e.value, '$.ActionType')
                            WHEN '0' THEN 1
                            WHEN '1' THEN 0
                            ELSE TRY_CONVERT(INT, JSON_VALUE(e.value, '$.ActionType'))
                        END
                    ),
                    '$.RedirectType',
                    CASE JSON_VALUE(e.value, '$.RedirectType')
                        WHEN '0' THEN 301
                        WHEN '1' THEN 302
                        WHEN '2' THEN 303
                        WHEN '3' THEN 307
                        ELSE TRY_CONVERT(INT, JSON_VALUE(e.value, '$.RedirectType'))
                    END
                )
            FROM OPENJSON(@PropertyValue) AS e
            ORDER BY CAST(e.[key] AS INT)
            FOR XML PATH(''), TYPE
        ).value('.', 'nvarchar(max)'), 1, 1, ''), '') + ']';

    UPDATE UserSettings
    SET PropertyValue = @PropertyValue
    WHERE CURRENT OF cursorUpdate;

    FETCH NEXT FROM cursorUpdate INTO @PropertyValue;
END;

CLOSE cursorUpdate;
DEALLOCATE cursorUpdate;
        ");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
