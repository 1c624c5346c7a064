using System;
using System.Collections.Generic;
using TalleRex.Providers.Base.HostedSolution;

// Results and items of the Microsoft 365 provider contract, which the provider sets and the
// enterprise server reads.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices
{
    /// <summary>The outcome of a license assignment to many users, one item per user.</summary>
    [Serializable]
    public class BulkAssignResult
    {
        public BulkAssignResult()
        {
            Items = new List<BulkAssignResultItem>();
        }

        public Guid SkuId { get; set; }

        public List<BulkAssignResultItem> Items { get; set; }
    }

    /// <summary>StatusCode is empty when the user's assignment went through.</summary>
    [Serializable]
    public class BulkAssignResultItem
    {
        public int AccountId { get; set; }

        public string UserPrincipalName { get; set; }

        public string StatusCode { get; set; }

        // Office365LicensesController's names: the account's display name and Entra object id.
        public string UserName { get; set; }

        public string ObjectId { get; set; }
    }

    /// <summary>The group's Entra object id and what the synchronization did.</summary>
    [Serializable]
    public class SyncGroupWithO365Result
    {
        public SyncGroupWithO365Result()
        {
            ResultMessages = new List<string>();
        }

        public string AzureObjectId { get; set; }

        public List<string> ResultMessages { get; set; }
    }

    /// <summary>The tenant's users as found, and the outcome of the synchronization.</summary>
    [Serializable]
    public class SynchronizeO365UsersResult
    {
        public ResultObjects.IntResult Result { get; set; }

        public ExchangeAccount[] UsersList { get; set; }
    }

    /// <summary>A mailbox folder to create in a PST file.</summary>
    [Serializable]
    public class EwsFolder
    {
        public string DisplayName { get; set; }

        public string ParentFolderId { get; set; }

        public string FolderClass { get; set; }
    }

    /// <summary>A source folder and its id, so parent ids can be resolved to folder paths.</summary>
    [Serializable]
    public class EwsFolderChange
    {
        public string FolderId { get; set; }

        public EwsFolder Folder { get; set; }
    }

    /// <summary>One item (mail, event, contact, task) to write into a PST folder.</summary>
    [Serializable]
    public class MessageForSavingToPst
    {
        public string MessageId { get; set; }

        public string FolderId { get; set; }

        public string FolderClass { get; set; }

        public string MessageClass { get; set; }

        public byte[] Message { get; set; }

        public string HtmlBodyText { get; set; }

        public bool IsMapiMessage { get; set; }

        /// <summary>Set once the item has been handed over for writing.</summary>
        public bool SendingState { get; set; }

        /// <summary>Bytes of the item's content, what the PST write batches are sized by.</summary>
        public long Length => Message?.Length ?? 0;
    }
}
