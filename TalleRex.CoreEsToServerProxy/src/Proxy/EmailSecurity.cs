/*
 * Exposes email-security operations as blocking calls to a remote service through the ServiceProxy
 * base: domains, mailbox users, passwords, destinations, contacts and recipient protection
 * reports. Each method takes its endpoint from EnviromentHelper. It then either POSTs a payload or
 * sends a GET whose arguments are built into the endpoint, and waits for the ApiResponse through
 * AsyncHelpers.RunSync. A failed response becomes a System.Exception carrying the response's Error
 * text, and a successful one yields its Data. The class declares no fields of its own, so each
 * call is an independent request.
 */
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Providers.Base.EmailSecurity;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    public class EmailSecurity:ServiceProxy
    {        
        /// <summary>
        /// Posts the domain and recipient as an anonymous object and returns the report from the
        /// response. The two generic arguments give the type of the response's Data and the type of
        /// the payload.
        /// </summary>
        public EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(string domain, string recipient)
        {
            var recipientProtectionReport = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSecurityRecipientProtectionReport, object>(
                EnviromentHelper.GetRecipientProtectionReport, new { Domain = domain, Recipient = recipient }, true));

            // Errors are not handed back as values: an unsuccessful response becomes a plain
            // System.Exception whose message is the server's Error string, and every method below
            // repeats this check.
            if (!recipientProtectionReport.IsSuccess)
            {
                throw new System.Exception(recipientProtectionReport.Error);
            }

            return recipientProtectionReport.Data;
        }

        /// <summary>
        /// Sends the new domain with its password, contact email and destinations array in one
        /// body. The array is passed through without any check here, so a null or empty array
        /// reaches the server as given.
        /// </summary>
        public EmailSecurityResult AddDomain(string domain, string password, string email, string[] destinations)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSecurityResult, object>(
                    EnviromentHelper.AddDomain, new { Domain = domain, Password = password, Email = email, Destinations = destinations }, true));

            if (!result.IsSuccess)
            {
                throw new System.Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Unlike most calls here, the payload is the bare domain string rather than an object with
        /// a Domain property.
        /// </summary>
        public EmailSecurityResult DeleteDomain(string domain)
        {
            ApiResponse<EmailSecurityResult> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSecurityResult, string>(
                    EnviromentHelper.DeleteDomain, domain, true));

            if (!result.IsSuccess)
            {
                throw new System.Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Posts the same domain and recipient shape as GetRecipientProtectionReport, but to the
        /// disable endpoint, and returns an EmailSecurityResult instead of a report.
        /// </summary>
        public EmailSecurityResult DisableRecipientProtectionReport(string domain, string recipient)
        {
            ApiResponse<EmailSecurityResult> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSecurityResult, object>(
                    EnviromentHelper.DisableRecipientProtectionReport, new { Domain = domain, Recipient = recipient }, true));

            if (!result.IsSuccess)
            {
                throw new System.Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Only the name, domain and password are sent as separate fields; no full address is
        /// assembled here.
        /// </summary>
        public EmailSecurityResult AddEmail(string name, string domain, string password)
        {
            ApiResponse<EmailSecurityResult> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSecurityResult, object>(
                    EnviromentHelper.AddEmail, new { Name = name, Domain = domain, Password = password }, true));

            if (!result.IsSuccess)
            {
                throw new System.Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Whatever the method name says, the frequency is the caller's enum value, sent unchanged
        /// alongside domain, recipient and destination.
        /// </summary>
        public EmailSecurityResult EnableDailyRecipientProtectionReportWithServiceSettings(string domain, string recipient,
            string destination, EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
        {
            ApiResponse<EmailSecurityResult> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSecurityResult, object>(
                    EnviromentHelper.EnableDailyRecipientProtectionReportWithServiceSettings, new { Domain = domain, 
                        Recipient = recipient, Destination = destination, Frequency = frequency }, true));

            if (!result.IsSuccess)
            {
                throw new System.Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Like DeleteDomain, the whole payload is the bare email string.
        /// </summary>
        public EmailSecurityResult DeleteEmail(string email)
        {
            ApiResponse<EmailSecurityResult> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSecurityResult, string>(
                   EnviromentHelper.DeleteEmail, email, true));

            if (!result.IsSuccess)
            {
                throw new System.Exception(result.Error);
            }

            return result.Data;
        }

        public EmailSecurityResult SetEmailUserPassword(string email, string password)
        {
            ApiResponse<EmailSecurityResult> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSecurityResult, object>(
                   EnviromentHelper.SetEmailUserPassword, new { Email = email, Password = password }, true));

            if (!result.IsSuccess)
            {
                throw new System.Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// The user is identified by a Name property in the payload, not by Domain as in
        /// SetDomainUser.
        /// </summary>
        public EmailSecurityResult SetDomainUserPassword(string name, string password)
        {
            ApiResponse<EmailSecurityResult> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSecurityResult, object>(
                   EnviromentHelper.SetDomainUserPassword, new { Name = name, Password = password }, true));

            if (!result.IsSuccess)
            {
                throw new System.Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Sends the domain name with its destinations array. GetDomainDestinations reads
        /// destinations back for a name through a GET.
        /// </summary>
        public EmailSecurityResult SetDomainDestinations(string name, string[] destinations)
        {
            ApiResponse<EmailSecurityResult> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSecurityResult, object>(
                   EnviromentHelper.SetDomainDestinations, new { Name = name, Destinations = destinations }, true));

            if (!result.IsSuccess)
            {
                throw new System.Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Role, domain and filter array travel together in one POST body. The user array from the
        /// response is returned with no null or length check here.
        /// </summary>
        public EmailSecurityUser[] GetUsers(EmailSecurityUserRole role, string domain, string[] filter)
        {
            ApiResponse<EmailSecurityUser[]> users = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSecurityUser[], object>(
                EnviromentHelper.EmailSecurityGetUsers, new { Role = role, Domain = domain, Filter = filter }, true));

            if (!users.IsSuccess)
            {
                throw new System.Exception(users.Error);
            }

            return users.Data;
        }

        /// <summary>
        /// This is a GET, so the name goes into the endpoint built by
        /// EnviromentHelper.GetAuthticket instead of into a body.
        /// </summary>
        public EmailSecurityResult GetAuthticket(string name)
        {
            ApiResponse<EmailSecurityResult> authticket = AsyncHelpers.RunSync(() => SendGetRequestAsync<EmailSecurityResult>(
                EnviromentHelper.GetAuthticket(name), true));

            if (!authticket.IsSuccess)
            {
                throw new System.Exception(authticket.Error);
            }

            return authticket.Data;
        }

        public string[] GetDomainDestinations(string name)
        {
            ApiResponse<string[]> destinations = AsyncHelpers.RunSync(() => SendGetRequestAsync<string[]>(
                EnviromentHelper.GetDomainDestinations(name), true));

            if (!destinations.IsSuccess)
            {
                throw new System.Exception(destinations.Error);
            }

            return destinations.Data;
        }

        public EmailSecurityUser GetUser(int? id, string username)
        {
            // The endpoint always takes an id argument, so a missing id is sent as the literal
            // text "null". For example, id 42 with username "bob" passes "42" and "bob", while a
            // null id passes "null" and "bob".
            ApiResponse<EmailSecurityUser> user = AsyncHelpers.RunSync(() => SendGetRequestAsync<EmailSecurityUser>(
                EnviromentHelper.EmailSecurityGetUser(id.HasValue ? id.ToString() : "null", username), true));

            if (!user.IsSuccess)
            {
                throw new System.Exception(user.Error);
            }

            return user.Data;
        }        

        /// <summary>
        /// Posts domain, password and email, the same fields AddDomain sends but without
        /// destinations.
        /// </summary>
        public EmailSecurityResult SetDomainUser(string domain, string password, string email)
        {
            ApiResponse<EmailSecurityResult> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSecurityResult, object>(
                    EnviromentHelper.SetDomainUser, new { Domain = domain, Password = password, Email = email }, true));

            if (!result.IsSuccess)
            {
                throw new System.Exception(result.Error);
            }

            return result.Data;
        }

        public EmailSecurityResult SetDomainAdminContact(string domain, string email)
        {
            ApiResponse<EmailSecurityResult> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSecurityResult, object>(
                    EnviromentHelper.SetDomainAdminContact, new {Domain = domain, Email = email }, true));

            if (!result.IsSuccess)
            {
                throw new System.Exception(result.Error);
            }

            return result.Data;
        }

        public EmailSecurityResult GetDomainAdminContact(string domain)
        {
            // Although this reads the admin contact, it uses a POST with the bare domain string as
            // payload, unlike the GET-based readers above.
            ApiResponse<EmailSecurityResult> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSecurityResult, string>(
                    EnviromentHelper.GetDomainAdminContact, domain, true));

            if (!result.IsSuccess)
            {
                throw new System.Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Same payload shape as SetDomainAdminContact, sent to the SetDomainContact endpoint
        /// instead.
        /// </summary>
        public EmailSecurityResult SetDomainContact(string domain, string email)
        {
            ApiResponse<EmailSecurityResult> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSecurityResult, object>(
                    EnviromentHelper.SetDomainContact, new {Domain = domain, Email = email }, true));

            if (!result.IsSuccess)
            {
                throw new System.Exception(result.Error);
            }

            return result.Data;
        }
    }
}
