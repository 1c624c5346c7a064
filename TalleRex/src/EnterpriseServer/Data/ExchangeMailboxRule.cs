using System;
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Dynamic;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    [DataContract]
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class ExchangeMailboxRule
    {
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Mailbox rule ID")]
        public int MailboxRuleId { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        [Display(Name = "Item ID")]
        public int? ItemId { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        [Required]
        [MaxLength(255)]
        [StringLength(255)]
        [Display(Name = "Mailbox rule name")]
        public string MailboxRuleName { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        [Required]
        [Display(Name = "Validate only")]
        public bool ValidateOnly { get; set; }

        [DataMember(Order = 5, IsRequired = true)]
        [Required]
        [Display(Name = "Add to new mailboxes automatically")]
        public bool AddToNewMailboxesAutomatically { get; set; }

        [DataMember(Order = 6, IsRequired = true)]
        [Required]
        [Display(Name = "Always delete outlook rules blob")]
        public bool AlwaysDeleteOutlookRulesBlob { get; set; }

        [DataMember(Order = 7, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Apply category")]
        public string ApplyCategory { get; set; }

        [DataMember(Order = 8, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Apply system category")]
        public string ApplySystemCategory { get; set; }

        [DataMember(Order = 9, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Body contains words")]
        public string BodyContainsWords { get; set; }

        [DataMember(Order = 10, IsRequired = true)]
        [Required]
        [Display(Name = "Confirm")]
        public bool Confirm { get; set; }

        [DataMember(Order = 11, IsRequired = false)]
        [MaxLength(128)]
        [StringLength(128)]
        [Display(Name = "Copy to folder")]
        public string CopyToFolder { get; set; }

        [DataMember(Order = 12, IsRequired = true)]
        [Required]
        [Display(Name = "Delete message")]
        public bool DeleteMessage { get; set; }

        [DataMember(Order = 13, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Delete system category")]
        public string DeleteSystemCategory { get; set; }

        [DataMember(Order = 14, IsRequired = false)]
        [MaxLength(64)]
        [StringLength(64)]
        [Display(Name = "Domain controller")]
        public string DomainController { get; set; }

        [DataMember(Order = 15, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Except if body contains words")]
        public string ExceptIfBodyContainsWords { get; set; }

        [DataMember(Order = 16, IsRequired = false)]
        [Display(Name = "Except if flagged for action")]
        public int? ExceptIfFlaggedForAction { get; set; }

        [DataMember(Order = 17, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Except if from")]
        public string ExceptIfFrom { get; set; }

        [DataMember(Order = 18, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Except if from address contains words")]
        public string ExceptIfFromAddressContainsWords { get; set; }

        [DataMember(Order = 19, IsRequired = false)]
        [MaxLength(128)]
        [StringLength(128)]
        [Display(Name = "Except if from subscription")]
        public string ExceptIfFromSubscription { get; set; }

        [DataMember(Order = 20, IsRequired = true)]
        [Required]
        [Display(Name = "Except if has attachment")]
        public bool ExceptIfHasAttachment { get; set; }

        [DataMember(Order = 21, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Except if has classification")]
        public string ExceptIfHasClassification { get; set; }

        [DataMember(Order = 22, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Except if header contains words")]
        public string ExceptIfHeaderContainsWords { get; set; }

        [DataMember(Order = 23, IsRequired = false)]
        [Display(Name = "Except if message type matches")]
        public int? ExceptIfMessageTypeMatches { get; set; }

        [DataMember(Order = 24, IsRequired = true)]
        [Required]
        [Display(Name = "Except if my name in cc box")]
        public bool ExceptIfMyNameInCcBox { get; set; }

        [DataMember(Order = 25, IsRequired = true)]
        [Required]
        [Display(Name = "Except if my name in to box")]
        public bool ExceptIfMyNameInToBox { get; set; }

        [DataMember(Order = 26, IsRequired = true)]
        [Required]
        [Display(Name = "Except if my name in to or cc box")]
        public bool ExceptIfMyNameInToOrCcBox { get; set; }

        [DataMember(Order = 27, IsRequired = true)]
        [Required]
        [Display(Name = "Except if my name not in to box")]
        public bool ExceptIfMyNameNotInToBox { get; set; }

        [DataMember(Order = 28, IsRequired = false)]
        [Display(Name = "Except if received after date")]
        public DateTime? ExceptIfReceivedAfterDate { get; set; }

        [DataMember(Order = 29, IsRequired = false)]
        [Display(Name = "Except if received before date")]
        public DateTime? ExceptIfReceivedBeforeDate { get; set; }

        [DataMember(Order = 30, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Except if recipient address contains words")]
        public string ExceptIfRecipientAddressContainsWords { get; set; }

        [DataMember(Order = 31, IsRequired = true)]
        [Required]
        [Display(Name = "Except if sent only to me")]
        public bool ExceptIfSentOnlyToMe { get; set; }

        [DataMember(Order = 32, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Except if sent to")]
        public string ExceptIfSentTo { get; set; }

        [DataMember(Order = 33, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Except if subject contains words")]
        public string ExceptIfSubjectContainsWords { get; set; }

        [DataMember(Order = 34, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Except if subject or body contains words")]
        public string ExceptIfSubjectOrBodyContainsWords { get; set; }

        [DataMember(Order = 35, IsRequired = false)]
        [Display(Name = "Except if with importance")]
        public int? ExceptIfWithImportance { get; set; }

        [DataMember(Order = 36, IsRequired = false)]
        [Display(Name = "Except if within size range maximum")]
        public int? ExceptIfWithinSizeRangeMaximum { get; set; }

        [DataMember(Order = 37, IsRequired = false)]
        [Display(Name = "Except if within size range minimum")]
        public int? ExceptIfWithinSizeRangeMinimum { get; set; }

        [DataMember(Order = 38, IsRequired = false)]
        [Display(Name = "Except if with sensitivity")]
        public int? ExceptIfWithSensitivity { get; set; }

        [DataMember(Order = 39, IsRequired = false)]
        [Display(Name = "Flagged for action")]
        public int? FlaggedForAction { get; set; }

        [DataMember(Order = 40, IsRequired = true)]
        [Required]
        [Display(Name = "Force")]
        public bool Force { get; set; }

        [DataMember(Order = 41, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Forward as attachment to")]
        public string ForwardAsAttachmentTo { get; set; }

        [DataMember(Order = 42, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Forward to")]
        public string ForwardTo { get; set; }

        [DataMember(Order = 43, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "From")]
        public string From { get; set; }

        [DataMember(Order = 44, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "From address contains words")]
        public string FromAddressContainsWords { get; set; }

        [DataMember(Order = 45, IsRequired = false)]
        [MaxLength(128)]
        [StringLength(128)]
        [Display(Name = "From subscription")]
        public string FromSubscription { get; set; }

        [DataMember(Order = 46, IsRequired = true)]
        [Required]
        [Display(Name = "Has attachment")]
        public bool HasAttachment { get; set; }

        [DataMember(Order = 47, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Has classification")]
        public string HasClassification { get; set; }

        [DataMember(Order = 48, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Header contains words")]
        public string HeaderContainsWords { get; set; }

        [DataMember(Order = 49, IsRequired = true)]
        [Required]
        [Display(Name = "Mark as read")]
        public bool MarkAsRead { get; set; }

        [DataMember(Order = 50, IsRequired = false)]
        [Display(Name = "Mark importance")]
        public int? MarkImportance { get; set; }

        [DataMember(Order = 51, IsRequired = false)]
        [Display(Name = "Message type matches")]
        public int? MessageTypeMatches { get; set; }

        [DataMember(Order = 52, IsRequired = false)]
        [MaxLength(128)]
        [StringLength(128)]
        [Display(Name = "Move to folder")]
        public string MoveToFolder { get; set; }

        [DataMember(Order = 53, IsRequired = true)]
        [Required]
        [Display(Name = "My name in cc box")]
        public bool MyNameInCcBox { get; set; }

        [DataMember(Order = 54, IsRequired = true)]
        [Required]
        [Display(Name = "My name in to box")]
        public bool MyNameInToBox { get; set; }

        [DataMember(Order = 55, IsRequired = true)]
        [Required]
        [Display(Name = "My name in to or cc box")]
        public bool MyNameInToOrCcBox { get; set; }

        [DataMember(Order = 56, IsRequired = true)]
        [Required]
        [Display(Name = "My name not in to box")]
        public bool MyNameNotInToBox { get; set; }

        [DataMember(Order = 57, IsRequired = true)]
        [Required]
        [Display(Name = "Pin message")]
        public bool PinMessage { get; set; }

        [DataMember(Order = 58, IsRequired = false)]
        [Display(Name = "Received after date")]
        public DateTime? ReceivedAfterDate { get; set; }

        [DataMember(Order = 59, IsRequired = false)]
        [Display(Name = "Received before date")]
        public DateTime? ReceivedBeforeDate { get; set; }

        [DataMember(Order = 60, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Recipient address contains words")]
        public string RecipientAddressContainsWords { get; set; }

        [DataMember(Order = 61, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Redirect to")]
        public string RedirectTo { get; set; }

        [DataMember(Order = 62, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Send text message notification to")]
        public string SendTextMessageNotificationTo { get; set; }

        [DataMember(Order = 63, IsRequired = true)]
        [Required]
        [Display(Name = "Sent only to me")]
        public bool SentOnlyToMe { get; set; }

        [DataMember(Order = 64, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Sent to")]
        public string SentTo { get; set; }

        [DataMember(Order = 65, IsRequired = true)]
        [Required]
        [Display(Name = "Stop processing rules")]
        public bool StopProcessingRules { get; set; }

        [DataMember(Order = 66, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Subject contains words")]
        public string SubjectContainsWords { get; set; }

        [DataMember(Order = 67, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Subject or body contains words")]
        public string SubjectOrBodyContainsWords { get; set; }

        [DataMember(Order = 68, IsRequired = true)]
        [Required]
        [Display(Name = "What if")]
        public bool WhatIf { get; set; }

        [DataMember(Order = 69, IsRequired = false)]
        [Display(Name = "With importance")]
        public int? WithImportance { get; set; }

        [DataMember(Order = 70, IsRequired = false)]
        [Display(Name = "Within size range maximum")]
        public int? WithinSizeRangeMaximum { get; set; }

        [DataMember(Order = 71, IsRequired = false)]
        [Display(Name = "Within size range minimum")]
        public int? WithinSizeRangeMinimum { get; set; }

        [DataMember(Order = 72, IsRequired = false)]
        [Display(Name = "With sensitivity")]
        public int? WithSensitivity { get; set; }

        [DataMember(Order = 73, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Comments")]
        public string Comments { get; set; }
    }
}
