/*
 * Reads mailbox content through the Microsoft Graph SDK for the user named by mailboxAddress: mail
 * folders, messages, attachments, To Do lists and tasks, calendars and events, and contacts and
 * contact folders. Every request attaches the inherited RequestOptions. The folder, task,
 * calendar, event and contact listing methods pass the first response to a PageIterator, whose
 * callback adds each item to a local list and returns true, so iteration goes on while Graph
 * returns next links. Messages are fetched one explicit window at a time with Top and Skip, and
 * attachment lists are read from a single response. Ids returned by one call, such as folder,
 * list, message or calendar ids, are the inputs to the next.
 */
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Microsoft.Graph.Users.Item.Calendars;
using Microsoft.Graph.Users.Item.ContactFolders;
using Microsoft.Graph.Users.Item.ContactFolders.Item;
using Microsoft.Graph.Users.Item.ContactFolders.Item.ChildFolders;
using Microsoft.Graph.Users.Item.ContactFolders.Item.Contacts;
using Microsoft.Graph.Users.Item.Contacts;
using Microsoft.Graph.Users.Item.Events.Item.Attachments;
using Microsoft.Graph.Users.Item.MailFolders;
using Microsoft.Graph.Users.Item.MailFolders.Item.ChildFolders;
using Microsoft.Graph.Users.Item.Messages;
using Microsoft.Graph.Users.Item.Messages.Item;
using Microsoft.Graph.Users.Item.Messages.Item.Attachments;
using Microsoft.Graph.Users.Item.Messages.Item.Value;
using Microsoft.Kiota.Abstractions;
using System.Text;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving.ApiClients;

/// <summary>
/// Holds no state of its own; Client and RequestOptions come from MicrosoftGraphApiClientBase.
/// </summary>
public class MicrosoftGraphApiClientMail : MicrosoftGraphApiClientBase
{
    /// <summary>
    /// Builds an instance through the base type's parameterless constructor, with no client id,
    /// secret or tenant; only derived types can call it.
    /// </summary>
    protected MicrosoftGraphApiClientMail()
    {
    }

    /// <summary>
    /// Hands the app credentials and tenant to the base constructor unchanged.
    /// </summary>
    public MicrosoftGraphApiClientMail(string clientId, string clientSecret, string tenantId)
        : base(clientId, clientSecret, tenantId)
    {
    }

    public async Task<ICollection<MailFolder>> GetMailboxRootFoldersAsync(string mailboxAddress)
    {
        var folders = new List<MailFolder>();

        // IncludeHiddenFolders takes a string value, so "true" asks Graph to list hidden top-level
        // folders along with the visible ones.
        var mailfoldersResponse = await Client.Users[mailboxAddress].MailFolders.GetAsync(config =>
        {
            config.QueryParameters.IncludeHiddenFolders = "true";
            config.Options = RequestOptions;
        });

        // The iterator starts from the first response and follows next links; returning true means
        // keep going, so every folder on every page ends up in the list.
        var folderPageIterator = PageIterator<MailFolder, MailFolderCollectionResponse>
            .CreatePageIterator(Client, mailfoldersResponse, (folder) =>
            {
                folders.Add(folder);
                return true;
            });

        await folderPageIterator.IterateAsync();

        return folders;
    }

    /// <summary>
    /// Uses the same paging as the root listing, but only for the direct children of folderId; each
    /// deeper level needs another call with a returned child id.
    /// </summary>
    public async Task<ICollection<MailFolder>> GetMailboxChildFoldersAsync(string mailboxAddress, string folderId)
    {
        var folders = new List<MailFolder>();

        var mailfoldersResponse = await Client.Users[mailboxAddress].MailFolders[folderId].ChildFolders.GetAsync(config =>
        {
            config.QueryParameters.IncludeHiddenFolders = "true";
            config.Options = RequestOptions;
        });

        var folderPageIterator = PageIterator<MailFolder, MailFolderCollectionResponse>
            .CreatePageIterator(Client, mailfoldersResponse, (folder) =>
            {
                folders.Add(folder);
                return true;
            });

        await folderPageIterator.IterateAsync();

        return folders;
    }

    /// <summary>
    /// Returns every To Do list of the user across all pages; its ids feed GetTasksAsync and the
    /// task overload of GetAttachmentsAsync.
    /// </summary>
    public async Task<ICollection<TodoTaskList>> GetTasksListsAsync(string mailboxAddress)
    {
        var contacts = new List<TodoTaskList>();

        var taskListResponse = await Client.Users[mailboxAddress].Todo.Lists.GetAsync(config =>
        {
            config.Options = RequestOptions;
        });

        var pageIterator = PageIterator<TodoTaskList, TodoTaskListCollectionResponse>.CreatePageIterator(Client, taskListResponse, (task) =>
        {
            contacts.Add(task);
            return true;
        });

        await pageIterator.IterateAsync();

        return contacts;
    }

    /// <summary>
    /// Collects all tasks of one To Do list, following next links the same way.
    /// </summary>
    public async Task<ICollection<TodoTask>> GetTasksAsync(string mailboxAddress, string listId)
    {
        var contacts = new List<TodoTask>();

        var tasksResponse = await Client.Users[mailboxAddress].Todo.Lists[listId].Tasks.GetAsync(config =>
        {
            config.Options = RequestOptions;
        });

        var pageIterator = PageIterator<TodoTask, TodoTaskCollectionResponse>.CreatePageIterator(Client, tasksResponse, (task) =>
        {
            contacts.Add(task);
            return true;
        });

        await pageIterator.IterateAsync();

        return contacts;
    }

    public async Task<ICollection<Calendar>> GetCalendarsAsync(string mailboxAddress)
    {
        var calendars = new List<Calendar>();

        var calendarsResponse = await Client.Users[mailboxAddress].Calendars.GetAsync(config =>
        {
            config.Options = RequestOptions;
        });

        // Every page of calendars is collected before returning.
        var pageIterator = PageIterator<Calendar, CalendarCollectionResponse>.CreatePageIterator(Client, calendarsResponse, (calendar) =>
        {
            calendars.Add(calendar);
            return true;
        });

        await pageIterator.IterateAsync();

        return calendars;
    }

    public async Task<ICollection<Event>> GetCalendarEventsAsync(string mailboxAddress, string calendarId)
    {
        var events = new List<Event>();

        var eventCollectionResponse = await Client.Users[mailboxAddress].Calendars[calendarId].Events.GetAsync(config =>
        {
            config.Options = RequestOptions;
        });

        var pageIterator = PageIterator<Event, EventCollectionResponse>
            .CreatePageIterator(Client, eventCollectionResponse, (message) =>
            {
                events.Add(message);
                return true;
            });

        // Unlike most listing methods here, the iteration runs on a thread-pool task and is waited
        // on synchronously, so the caller's thread is held until every page has loaded.
        Task.Run(async () => await pageIterator.IterateAsync()).Wait();

        return events;
    }

    /// <summary>
    /// Uses the default field list from GetMessageProperties; pageNumber counts from zero because
    /// Skip is pageLength times pageNumber.
    /// </summary>
    public async Task<ICollection<Message>> GetMailMessagesPageAsync(string mailboxAddress, string folderId, int pageLength, int pageNumber)
    {
        return await GetMailMessagesPageAsync(mailboxAddress, folderId, pageLength, pageNumber, GetMessageProperties());
    }

    public async Task<ICollection<Message>> GetMailMessagesPageAsync(string mailboxAddress, string folderId, int pageLength, int pageNumber, params string[] properties)
    {
        // A null or empty folderId sets the filter to an empty string and adds no folder clause;
        // otherwise single quotes are doubled to form an OData string literal, so folder id a'b
        // becomes ParentFolderId eq 'a''b'.
        var filter = string.IsNullOrEmpty(folderId) ? string.Empty : $"ParentFolderId eq '{folderId.Replace("'", "''")}'";

        var messagesCollectionResponse = await Client.Users[mailboxAddress].Messages.GetAsync(config =>
        {
            config.QueryParameters.Filter = filter;
            config.QueryParameters.Select = properties;
            // Top and Skip pick one window: with pageLength 50 and pageNumber 2, Skip is 100 and
            // items 101 to 150 are returned. Only this page is read, and no next link is followed.
            config.QueryParameters.Top = pageLength;
            config.QueryParameters.Skip = pageLength * pageNumber;
            config.Options = RequestOptions;
        });

        // A null response gives an empty list.
        if (messagesCollectionResponse != null)
        {
            return messagesCollectionResponse.Value;
        }

        return new List<Message>();
    }

    /// <summary>
    /// Default $select fields for message pages; a new array is built on each call, so no caller
    /// can change the list another caller gets.
    /// </summary>
    private static string[] GetMessageProperties()
    {
        return new string[]
        {
            "BccRecipients",
            "Body",
            "CcRecipients",
            "From",
            "HasAttachments",
            "SentDateTime",
            "CreatedDateTime",
            "Subject",
            "ToRecipients",
            "LastModifiedDateTime",
            "Id",
            "ParentFolderId"
        };
    }

    public Message GetMailMessage(string mailboxAddress, string messageId)
    {
        // Reads one message synchronously: the Graph call runs on a thread-pool task and Result
        // waits for it, so a failure surfaces wrapped in an AggregateException. No Select is set,
        // so Graph's default properties are returned.
        var task = Task.Run(async () => await Client.Users[mailboxAddress].Messages[messageId].GetAsync((config) =>
            {
                config.Options = RequestOptions;
            }));

        return task.Result;
    }

    public string GetMailMessageMimeContent(string mailboxAddress, string messageId)
    {
        // Gets the message's raw MIME content as a stream, again by blocking on Result; the using
        // declarations dispose the reader and the stream when the method ends.
        using var contentStream = Task
            .Run(async () => await Client
                .Users[mailboxAddress]
                .Messages[messageId]
                .Content
                .GetAsync((config) =>
                {
                    config.Options = RequestOptions;
                })).Result;

        using var streamReader = new StreamReader(contentStream, Encoding.UTF8);

        // Decodes the whole stream as UTF-8 into a single string.
        return streamReader.ReadToEnd();
    }

    public async Task<ICollection<Attachment>> GetAttachmentsAsync(string mailboxAddress, string messageId)
    {

        // The attachments come from a single response, not through a page iterator.
        var attachmentsResponse = await Client.Users[mailboxAddress].Messages[messageId].Attachments.GetAsync(config =>
        {
            config.Options = RequestOptions;
        });

        // A null response or a null Value gives an empty list.
        return attachmentsResponse?.Value ?? new List<Attachment>();
    }

    /// <summary>
    /// Overload for a To Do task's attachments. The argument order is taskId and then taskListId,
    /// while the request path goes list first, then task.
    /// </summary>
    public async Task<ICollection<AttachmentBase>> GetAttachmentsAsync(string mailboxAddress, string taskId, string taskListId)
    {

        var attachmentsResponse = await Client
            .Users[mailboxAddress]
            .Todo
            .Lists[taskListId]
            .Tasks[taskId]
            .Attachments
            .GetAsync(config =>
        {
            config.Options = RequestOptions;
        });

        return attachmentsResponse?.Value ?? new List<AttachmentBase>();
    }

    /// <summary>
    /// Uses the same single-response read as the message overload, but for an event's attachments.
    /// </summary>
    public async Task<ICollection<Attachment>> GetEventAttachmentsAsync(string mailboxAddress, string eventId)
    {
        var attachmentsResponse = await Client.Users[mailboxAddress].Events[eventId].Attachments.GetAsync(config =>
        {
            config.Options = RequestOptions;
        });

        return attachmentsResponse?.Value ?? new List<Attachment>();
    }

    /// <summary>
    /// Fetches one task attachment with the same taskId-then-taskListId argument order; a null from
    /// Graph is passed through to the caller.
    /// </summary>
    public async Task<AttachmentBase?> GetAttachmentAsync(string mailboxAddress, string taskId, string taskListId, string attachmentId)
    {
        return await Client
            .Users[mailboxAddress]
            .Todo
            .Lists[taskListId]
            .Tasks[taskId]
            .Attachments[attachmentId].GetAsync(config =>
            {
                config.Options = RequestOptions;
            });
    }

    public async Task<Attachment?> GetItemAttachmentAsync(string mailboxAddress, string messageId, string attachmentId)
    {
        return await Client.Users[mailboxAddress].Messages[messageId].Attachments[attachmentId].GetAsync(config =>
        {
            // Expanding the item navigation property returns the embedded item of an item
            // attachment in the same response.
            config.QueryParameters.Expand = ["microsoft.graph.itemattachment/item"];
            config.Options = RequestOptions;
        });
    }

    public async Task<ContactFolder?> GetContactFolderAsync(string mailboxAddress, string folderId)
    {
        // Returns the folder as Graph sends it, or null.
        var folderResponse = await Client.Users[mailboxAddress].ContactFolders[folderId].GetAsync(config =>
        {
            config.Options = RequestOptions;
        });

        return folderResponse;
    }

    public async Task<ICollection<ContactFolder>> GetChildContactFolderAsync(string mailboxAddress, string folderId)
    {
        var folders = new List<ContactFolder>();

        var foldersResponse = await Client.Users[mailboxAddress].ContactFolders[folderId].ChildFolders.GetAsync(config =>
        {
            config.Options = RequestOptions;
        });

        // Every page of child folders is collected, following next links.
        var pageIterator = PageIterator<ContactFolder, ContactFolderCollectionResponse>.CreatePageIterator(Client, foldersResponse, (folder) =>
        {
            folders.Add(folder);
            return true;
        });

        await pageIterator.IterateAsync();

        return folders;
    }

    public async Task<ICollection<Contact>> GetContactsAsync(string mailboxAddress)
    {
        var contacts = new List<Contact>();

        var contactsResponse = await Client.Users[mailboxAddress].Contacts.GetAsync(config =>
        {
            config.Options = RequestOptions;
        });

        var pageIterator = PageIterator<Contact, ContactCollectionResponse>.CreatePageIterator(Client, contactsResponse, (contact) =>
        {
            contacts.Add(contact);
            return true;
        });

        // As in GetCalendarEventsAsync, the page iteration is waited on synchronously before the
        // contacts are returned.
        Task.Run(async () => await pageIterator.IterateAsync()).Wait();

        return contacts;
    }

    public async Task<ICollection<Contact>> GetContactsAsync(string mailboxAddress, string folderId)
    {
        var contacts = new List<Contact>();

        var contactsResponse = await Client.Users[mailboxAddress].ContactFolders[folderId].Contacts.GetAsync(config =>
        {
            config.Options = RequestOptions;
        });

        // Every page of contacts in the folder is collected, as in the mailbox-wide overload.
        var pageIterator = PageIterator<Contact, ContactCollectionResponse>.CreatePageIterator(Client, contactsResponse, (contact) =>
        {
            contacts.Add(contact);
            return true;
        });

        await pageIterator.IterateAsync();

        return contacts;
    }

    /// <summary>
    /// Asks for at most one contact and returns its ParentFolderId. With no contact, it falls back
    /// to the first contact folder and returns that folder's ParentFolderId, the folder that
    /// contains it. If both lookups yield nothing, null is returned.
    /// </summary>
    public async Task<string> GetDefaultContactFolderIdAsync(string mailboxAddress)
    {
        var contactResponse = await Client.Users[mailboxAddress].Contacts.GetAsync(Configure);

        var parentFolderId = contactResponse?.Value?.FirstOrDefault()?.ParentFolderId;

        if (parentFolderId == null)
        {
            var folderResponse = await Client.Users[mailboxAddress].ContactFolders.GetAsync(ConfigureFolder);

            parentFolderId = folderResponse?.Value?.FirstOrDefault()?.ParentFolderId;
        }

        return parentFolderId;

        // The local configurators spell out full type names because a ContactsRequestBuilder
        // exists in both imported Contacts namespaces; Top = 1 keeps each lookup to a single
        // record.
        void Configure(RequestConfiguration<Microsoft.Graph.Users.Item.Contacts.ContactsRequestBuilder.ContactsRequestBuilderGetQueryParameters> config)
        {
            config.QueryParameters.Top = 1;
            config.Options = RequestOptions;
        }

        void ConfigureFolder(RequestConfiguration<Microsoft.Graph.Users.Item.ContactFolders.ContactFoldersRequestBuilder.ContactFoldersRequestBuilderGetQueryParameters> config)
        {
            config.QueryParameters.Top = 1;
            config.Options = RequestOptions;
        }
    }
}
