/*
 * Reads and changes a contacts directory through the GData contacts API, using the authenticated
 * request settings from the base class. Each operation builds its own ContactsRequest, so each
 * call gets a fresh access token. When a GDataRequestException occurs, the error is written to the
 * task manager together with the server's response text and then rethrown. Callers therefore still
 * see the failure. Other exception types pass through without being logged here.
 */
using System.Collections.Generic;
using Google.Contacts;
using Google.GData.Client;
using Google.GData.Contacts;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.GoogleApi;

//https://developers.google.com/google-apps/contacts/v3
public class GoogleApiClientDomainSharedContacts : GoogleApiClientBase
{
    private readonly ITaskManager _taskManager;

    public GoogleApiClientDomainSharedContacts(string clientId, string clientSecret, string refreshToken, ITaskManager taskManager) 
        : base(clientId, clientSecret, refreshToken) =>
        _taskManager = taskManager;
    
    public List<Contact> GetContacts(string directory)
    {
        var contacts = new List<Contact>();

        try
        {
            var contactsService = new ContactsRequest(GetRequestSettings());

            // Asks for at most 256 entries per page, starting at the first one.
            var contactsQuery = new ContactsQuery(ContactsQuery.CreateContactsUri(directory))
            {
                NumberToRetrieve = 256,
                StartIndex = 0
            };

            var contactsFeed = contactsService.Get<Contact>(contactsQuery);

            // Follows the feed's next-page link until the request returns null. All pages are
            // gathered in memory before anything is returned.
            while (contactsFeed != null)
            {
                foreach (var entry in contactsFeed.Entries)
                    contacts.Add(entry);

                contactsQuery.StartIndex += contactsQuery.NumberToRetrieve;

                contactsFeed = contactsService.Get(contactsFeed, FeedRequestType.Next);
            }
        }
        catch (GDataRequestException ex)
        {
            _taskManager.WriteError(ex, $"Error on get contacts. Message:'{ex.Message}'. Response:'{ex.ResponseString}'.");
            // Rethrowing keeps the original stack trace. No partial list is returned after a
            // failed page.
            throw;
        }

        return contacts;
    }

    public string CreateContact(string directory, Contact contact)
    {
        try
        {
            // Returns the id the server assigns to the new entry, not an id taken from the contact
            // that was passed in.
            return new ContactsRequest(GetRequestSettings()).Insert(new global::System.Uri(ContactsQuery.CreateContactsUri(directory)), contact).Id;
        }
        catch (GDataRequestException ex)
        {
            _taskManager.WriteError(ex, $"Error on create contact. Message:'{ex.Message}'. Response:'{ex.ResponseString}'.");
            throw;
        }
    }

    public void UpdateContact(Contact contact)
    {
        try
        {
            // Sends the contact as it is, so it should be an entry read from the server with its
            // edit details intact.
            new ContactsRequest(GetRequestSettings()).Update(contact);
        }
        catch (GDataRequestException ex)
        {
            _taskManager.WriteError(ex, $"Error on update contact. Message:'{ex.Message}'. Response:'{ex.ResponseString}'.");
            throw;
        }
    }

    public void DeleteContact(Contact contact)
    {
        try
        {
            new ContactsRequest(GetRequestSettings()).Delete(contact);
        }
        catch (GDataRequestException ex)
        {
            _taskManager.WriteError(ex, $"Error on delete contact. Message:'{ex.Message}'. Response:'{ex.ResponseString}'.");
            throw;
        }
    }
}
