/*
 * Merges the rows of ExchangeOnlineMailboxRules into ExchangeMailboxRules and then drops the
 * source table. It also drops ExchangeOnlineMailboxAccountRules without copying it, and renames
 * the two ...AutomatictRules tables to ...AutomaticRules. It then recreates four stored procedures
 * so they read and write the renamed tables. All of this is one SQL script of GO-separated batches
 * passed to Execute.Sql in Up. Each table step sits behind an existence check, so on a database
 * where a table is already gone or already renamed that step is skipped instead of failing.
 */
using FluentMigrator;
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order and records each applied
    /// version, so this Up runs after every lower-numbered migration and runs only once per
    /// database; the description string is stored alongside the version as text.
    /// </summary>
    [Migration(4032, "#10485, copying records from ExchangeOnlineMailboxRules before deleting")]
    public class Migration4032 : Migration
    {
        /// <summary>
        /// The renames run before the procedure batches, and every recreated procedure refers only
        /// to the new ...AutomaticRules tables, so after this runs the Automatict spelling remains
        /// only in procedure names. Each procedure is dropped if present and then created, so the
        /// script works whether or not it existed. Each CREATE sits in its own batch because CREATE
        /// PROCEDURE must open its batch. SQL Server stores the ANSI_NULLS and QUOTED_IDENTIFIER
        /// settings in force at creation with the procedure, which is why SET batches precede each
        /// one. The AddOrUpdate procedures update the flag when a row with that ItemID and
        /// MailboxRuleID exists, and insert one otherwise.
        /// </summary>
        public override void Up()
        {
            // Online rules are copied in two passes, matched only on MailboxRuleName across all
            // items, since ItemID takes no part in the test. The first pass takes names already
            // present in ExchangeMailboxRules and appends '_online', so an online rule 'Spam'
            // meeting an existing 'Spam' arrives as 'Spam_online'. The second pass copies the
            // remaining rules under their own names. This order matters: reversed, the rows
            // inserted by the plain pass would satisfy the suffix pass's EXISTS test and each
            // would be copied twice. ISNULL turns a NULL Confirm into 0, and every other column is
            // copied unchanged.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'ExchangeOnlineMailboxRules')
BEGIN
    INSERT INTO ExchangeMailboxRules ([ItemID], [MailboxRuleName], [ValidateOnly], [AddToNewMailboxesAutomatically],
	    [AlwaysDeleteOutlookRulesBlob], [ApplyCategory], [ApplySystemCategory], [BodyContainsWords], [Confirm], [CopyToFolder],
	    [DeleteMessage], [DeleteSystemCategory], [DomainController], [ExceptIfBodyContainsWords], [ExceptIfFlaggedForAction],
	    [ExceptIfFrom], [ExceptIfFromAddressContainsWords], [ExceptIfFromSubscription], [ExceptIfHasAttachment],
	    [ExceptIfHasClassification], [ExceptIfHeaderContainsWords], [ExceptIfMessageTypeMatches], [ExceptIfMyNameInCcBox],
	    [ExceptIfMyNameInToBox], [ExceptIfMyNameInToOrCcBox], [ExceptIfMyNameNotInToBox], [ExceptIfReceivedAfterDate],
	    [ExceptIfReceivedBeforeDate], [ExceptIfRecipientAddressContainsWords], [ExceptIfSentOnlyToMe], [ExceptIfSentTo],
	    [ExceptIfSubjectContainsWords], [ExceptIfSubjectOrBodyContainsWords], [ExceptIfWithImportance], [ExceptIfWithinSizeRangeMaximum],
	    [ExceptIfWithinSizeRangeMinimum], [ExceptIfWithSensitivity], [FlaggedForAction], [Force], [ForwardAsAttachmentTo],
	    [ForwardTo], [From], [FromAddressContainsWords], [FromSubscription], [HasAttachment], [HasClassification], [HeaderContainsWords],
	    [MarkAsRead], [MarkImportance], [MessageTypeMatches], [MoveToFolder], [MyNameInCcBox], [MyNameInToBox], [MyNameInToOrCcBox],
	    [MyNameNotInToBox], [PinMessage], [ReceivedAfterDate], [ReceivedBeforeDate], [RecipientAddressContainsWords], [RedirectTo],
	    [SendTextMessageNotificationTo], [SentOnlyToMe], [SentTo], [StopProcessingRules], [SubjectContainsWords], [SubjectOrBodyContainsWords],
	    [WhatIf], [WithImportance], [WithinSizeRangeMaximum], [WithinSizeRangeMinimum], [WithSensitivity], [Comments])
    SELECT [ItemID], [MailboxRuleName] + '_online', [ValidateOnly], [AddToNewMailboxesAutomatically],
	    [AlwaysDeleteOutlookRulesBlob], [ApplyCategory], [ApplySystemCategory], [BodyContainsWords], ISNULL([Confirm], 0), [CopyToFolder],
	    [DeleteMessage], [DeleteSystemCategory], [DomainController], [ExceptIfBodyContainsWords], [ExceptIfFlaggedForAction],
	    [ExceptIfFrom], [ExceptIfFromAddressContainsWords], [ExceptIfFromSubscription], [ExceptIfHasAttachment],
	    [ExceptIfHasClassification], [ExceptIfHeaderContainsWords], [ExceptIfMessageTypeMatches], [ExceptIfMyNameInCcBox],
	    [ExceptIfMyNameInToBox], [ExceptIfMyNameInToOrCcBox], [ExceptIfMyNameNotInToBox], [ExceptIfReceivedAfterDate],
	    [ExceptIfReceivedBeforeDate], [ExceptIfRecipientAddressContainsWords], [ExceptIfSentOnlyToMe], [ExceptIfSentTo],
	    [ExceptIfSubjectContainsWords], [ExceptIfSubjectOrBodyContainsWords], [ExceptIfWithImportance], [ExceptIfWithinSizeRangeMaximum],
	    [ExceptIfWithinSizeRangeMinimum], [ExceptIfWithSensitivity], [FlaggedForAction], [Force], [ForwardAsAttachmentTo],
	    [ForwardTo], [From], [FromAddressContainsWords], [FromSubscription], [HasAttachment], [HasClassification], [HeaderContainsWords],
	    [MarkAsRead], [MarkImportance], [MessageTypeMatches], [MoveToFolder], [MyNameInCcBox], [MyNameInToBox], [MyNameInToOrCcBox],
	    [MyNameNotInToBox], [PinMessage], [ReceivedAfterDate], [ReceivedBeforeDate], [RecipientAddressContainsWords], [RedirectTo],
	    [SendTextMessageNotificationTo], [SentOnlyToMe], [SentTo], [StopProcessingRules], [SubjectContainsWords], [SubjectOrBodyContainsWords],
	    [WhatIf], [WithImportance], [WithinSizeRangeMaximum], [WithinSizeRangeMinimum], [WithSensitivity], [Comments]
    FROM ExchangeOnlineMailboxRules EO WHERE EXISTS (SELECT 1 FROM ExchangeMailboxRules E WHERE E.MailboxRuleName = EO.MailboxRuleName)

    INSERT INTO ExchangeMailboxRules ([ItemID], [MailboxRuleName], [ValidateOnly], [AddToNewMailboxesAutomatically],
	    [AlwaysDeleteOutlookRulesBlob], [ApplyCategory], [ApplySystemCategory], [BodyContainsWords], [Confirm], [CopyToFolder],
	    [DeleteMessage], [DeleteSystemCategory], [DomainController], [ExceptIfBodyContainsWords], [ExceptIfFlaggedForAction],
	    [ExceptIfFrom], [ExceptIfFromAddressContainsWords], [ExceptIfFromSubscription], [ExceptIfHasAttachment],
	    [ExceptIfHasClassification], [ExceptIfHeaderContainsWords], [ExceptIfMessageTypeMatches], [ExceptIfMyNameInCcBox],
	    [ExceptIfMyNameInToBox], [ExceptIfMyNameInToOrCcBox], [ExceptIfMyNameNotInToBox], [ExceptIfReceivedAfterDate],
	    [ExceptIfReceivedBeforeDate], [ExceptIfRecipientAddressContainsWords], [ExceptIfSentOnlyToMe], [ExceptIfSentTo],
	    [ExceptIfSubjectContainsWords], [ExceptIfSubjectOrBodyContainsWords], [ExceptIfWithImportance], [ExceptIfWithinSizeRangeMaximum],
	    [ExceptIfWithinSizeRangeMinimum], [ExceptIfWithSensitivity], [FlaggedForAction], [Force], [ForwardAsAttachmentTo],
	    [ForwardTo], [From], [FromAddressContainsWords], [FromSubscription], [HasAttachment], [HasClassification], [HeaderContainsWords],
	    [MarkAsRead], [MarkImportance], [MessageTypeMatches], [MoveToFolder], [MyNameInCcBox], [MyNameInToBox], [MyNameInToOrCcBox],
	    [MyNameNotInToBox], [PinMessage], [ReceivedAfterDate], [ReceivedBeforeDate], [RecipientAddressContainsWords], [RedirectTo],
	    [SendTextMessageNotificationTo], [SentOnlyToMe], [SentTo], [StopProcessingRules], [SubjectContainsWords], [SubjectOrBodyContainsWords],
	    [WhatIf], [WithImportance], [WithinSizeRangeMaximum], [WithinSizeRangeMinimum], [WithSensitivity], [Comments])
    SELECT [ItemID], [MailboxRuleName], [ValidateOnly], [AddToNewMailboxesAutomatically],
	    [AlwaysDeleteOutlookRulesBlob], [ApplyCategory], [ApplySystemCategory], [BodyContainsWords], ISNULL([Confirm], 0), [CopyToFolder],
	    [DeleteMessage], [DeleteSystemCategory], [DomainController], [ExceptIfBodyContainsWords], [ExceptIfFlaggedForAction],
	    [ExceptIfFrom], [ExceptIfFromAddressContainsWords], [ExceptIfFromSubscription], [ExceptIfHasAttachment],
	    [ExceptIfHasClassification], [ExceptIfHeaderContainsWords], [ExceptIfMessageTypeMatches], [ExceptIfMyNameInCcBox],
	    [ExceptIfMyNameInToBox], [ExceptIfMyNameInToOrCcBox], [ExceptIfMyNameNotInToBox], [ExceptIfReceivedAfterDate],
	    [ExceptIfReceivedBeforeDate], [ExceptIfRecipientAddressContainsWords], [ExceptIfSentOnlyToMe], [ExceptIfSentTo],
	    [ExceptIfSubjectContainsWords], [ExceptIfSubjectOrBodyContainsWords], [ExceptIfWithImportance], [ExceptIfWithinSizeRangeMaximum],
	    [ExceptIfWithinSizeRangeMinimum], [ExceptIfWithSensitivity], [FlaggedForAction], [Force], [ForwardAsAttachmentTo],
	    [ForwardTo], [From], [FromAddressContainsWords], [FromSubscription], [HasAttachment], [HasClassification], [HeaderContainsWords],
	    [MarkAsRead], [MarkImportance], [MessageTypeMatches], [MoveToFolder], [MyNameInCcBox], [MyNameInToBox], [MyNameInToOrCcBox],
	    [MyNameNotInToBox], [PinMessage], [ReceivedAfterDate], [ReceivedBeforeDate], [RecipientAddressContainsWords], [RedirectTo],
	    [SendTextMessageNotificationTo], [SentOnlyToMe], [SentTo], [StopProcessingRules], [SubjectContainsWords], [SubjectOrBodyContainsWords],
	    [WhatIf], [WithImportance], [WithinSizeRangeMaximum], [WithinSizeRangeMinimum], [WithSensitivity], [Comments]
    FROM ExchangeOnlineMailboxRules EO WHERE NOT EXISTS (SELECT 1 FROM ExchangeMailboxRules E WHERE E.MailboxRuleName = EO.MailboxRuleName)
    
	DROP TABLE [dbo].[ExchangeOnlineMailboxRules];
END
GO

IF EXISTS (SELECT * FROM sys.tables WHERE name = 'ExchangeOnlineMailboxAccountRules')
BEGIN
	DROP TABLE [dbo].[ExchangeOnlineMailboxAccountRules];
END
GO

IF EXISTS (SELECT * FROM sys.tables WHERE name = 'ExchangeMailboxAutomatictRules')
BEGIN
    EXEC sp_rename '[dbo].ExchangeMailboxAutomatictRules', 'ExchangeMailboxAutomaticRules'
END
GO

IF EXISTS (SELECT * FROM sys.tables WHERE name = 'ExchangeOnlineMailboxAutomatictRules')
BEGIN
	EXEC sp_rename '[dbo].ExchangeOnlineMailboxAutomatictRules', 'ExchangeOnlineMailboxAutomaticRules'
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddOrUpdateExchangeMailboxAutomatictRule')
DROP PROCEDURE [dbo].[AddOrUpdateExchangeMailboxAutomatictRule]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[AddOrUpdateExchangeMailboxAutomatictRule]
(
	@ItemId int,
	@MailboxRuleId int,
	@AddToNewMailboxesAutomatically bit
)
AS
BEGIN
	IF EXISTS (SELECT * FROM [dbo].[ExchangeMailboxAutomaticRules] WHERE ItemID = @ItemId AND MailboxRuleID = @MailboxRuleId)
	BEGIN
		UPDATE [dbo].[ExchangeMailboxAutomaticRules]
		SET 
			[AddToNewMailboxesAutomatically] = @AddToNewMailboxesAutomatically
		WHERE ItemID = @ItemId AND MailboxRuleID = @MailboxRuleId
	END
	ELSE
	BEGIN
		INSERT INTO [dbo].[ExchangeMailboxAutomaticRules]
        (
			[MailboxRuleID],
			[ItemID],
			[AddToNewMailboxesAutomatically]
		)
		VALUES
		(
			@MailboxRuleId,
			@ItemId,
			@AddToNewMailboxesAutomatically
		)
	END
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeMailboxAutomatictRule')
DROP PROCEDURE [dbo].[GetExchangeMailboxAutomatictRule]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetExchangeMailboxAutomatictRule]
(
	@ItemId int,
	@MailboxRuleId int
)
AS
BEGIN
	SELECT 
		[MailboxRuleID],
		[ItemID],
		[AddToNewMailboxesAutomatically]
	FROM [dbo].[ExchangeMailboxAutomaticRules]
	WHERE ItemID = @ItemId AND MailboxRuleID = @MailboxRuleId
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddOrUpdateExchangeOnlineMailboxAutomatictRule')
DROP PROCEDURE [dbo].[AddOrUpdateExchangeOnlineMailboxAutomatictRule]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[AddOrUpdateExchangeOnlineMailboxAutomatictRule]
(
	@ItemId int,
	@MailboxRuleId int,
	@AddToNewMailboxesAutomatically bit
)
AS
BEGIN
	IF EXISTS (SELECT * FROM [dbo].[ExchangeOnlineMailboxAutomaticRules] WHERE ItemID = @ItemId AND MailboxRuleID = @MailboxRuleId)
	BEGIN
		UPDATE [dbo].[ExchangeOnlineMailboxAutomaticRules]
		SET 
			[AddToNewMailboxesAutomatically] = @AddToNewMailboxesAutomatically
		WHERE ItemID = @ItemId AND MailboxRuleID = @MailboxRuleId
	END
	ELSE
	BEGIN
		INSERT INTO [dbo].[ExchangeOnlineMailboxAutomaticRules]
        (
			[MailboxRuleID],
			[ItemID],
			[AddToNewMailboxesAutomatically]
		)
		VALUES
		(
			@MailboxRuleId,
			@ItemId,
			@AddToNewMailboxesAutomatically
		)
	END
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeOnlineMailboxAutomatictRule')
DROP PROCEDURE [dbo].[GetExchangeOnlineMailboxAutomatictRule]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetExchangeOnlineMailboxAutomatictRule]
(
	@ItemId int,
	@MailboxRuleId int
)
AS
BEGIN
	SELECT 
		[MailboxRuleID],
		[ItemID],
		[AddToNewMailboxesAutomatically]
	FROM [dbo].[ExchangeOnlineMailboxAutomaticRules]
	WHERE ItemID = @ItemId AND MailboxRuleID = @MailboxRuleId
END
GO
");
        }

        /// <summary>
        /// Down runs no statements, so a rollback leaves the merged rules, the dropped and renamed
        /// tables and the recreated procedures as Up left them. The '_online' suffix is then the
        /// only mark of rows that came from a name clash.
        /// </summary>
        public override void Down()
        {
        }
    }
}
