/*
 * Keeps local ticket-tracking rows in the database and talks to ConnectWise through its API
 * client. The rows cover Office 365 users reported missing and security compliance baseline policy
 * settings. On the API side it looks up members, counts and lists tickets, creates tickets and
 * updates them. Most methods open a named task on _taskManager, write their inputs as parameters,
 * and on failure write the error and rethrow the original exception, so callers still see the
 * failure. Each database call uses its own context from _dbContextFactory, disposed when the call
 * ends, and GetConnectWiseApiClient is called at each use rather than held in a field. Member
 * details read by identifier are cached in _memoryCache for 15 minutes, and the email lookup
 * reuses that cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.EntityFrameworkCore;
using Member = ConnectWiseProxy.GeneratedProxy.Member;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.Base.MvcWebApi;
using System.Globalization;
using ConnectWiseProxy.GeneratedProxy;
using Microsoft.AspNetCore.Http;

namespace TalleRex.EnterpriseServer.Code.ConnectWise
{
    public partial class ConnectWiseController : IConnectWiseController
    {
        public void UpdateConnectWiseMissingO365UserTicket(ConnectWiseMissingO365UserTicket ticket)
        {
            // The task stays open for the whole using block, so the parameters and any error
            // written below are recorded under this one task.
            using (_taskManager.StartTask("CONNECT_WISE", "UPDATE_MISSING_O365_USER_TICKET"))
            {
                _taskManager.WriteParameter("OrgId", ticket.ItemId);
                _taskManager.WriteParameter("Id", ticket.Id);

                try
                {
                    ConnectWiseMissingO365UserTicketEntity itEntity = ticket.ToConnectWiseMissingO365UserTicketEntity();

                    // Update marks every mapped property of the entity as modified, so the
                    // incoming ticket must carry all column values, not only the changed ones; any
                    // field left at its default overwrites the stored value.
                    using (var db = _dbContextFactory.Create())
                    {
                        db.Update(itEntity);
                        db.SaveChanges();
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    // A bare throw keeps the original exception and stack trace after the error
                    // has been logged.
                    throw;
                }
            }
        }
        
        public List<ConnectWiseMissingO365UserTicket> GetConnectWiseMissingO365UserTickets(int itemId, List<string> azureObjectIds, bool? isTicketClosed)
        {
            using (_taskManager.StartTask("CONNECT_WISE", "GET_MISSING_O365_USER_TICKETS"))
            {
                _taskManager.WriteParameter("OrgId", itemId);
                // A null list is logged as an empty string, and the same null also switches the
                // Azure object filter off in the query below.
                _taskManager.WriteParameter("AzureObjectIds", azureObjectIds != null ? string.Join(",", azureObjectIds.ToArray()) : string.Empty);
                _taskManager.WriteParameter("IsTicketClosed", isTicketClosed.HasValue ? isTicketClosed.Value.ToString() : string.Empty);

                try
                {
                    using (var db = _dbContextFactory.Create())
                    {
                        // Filter semantics: null azureObjectIds means any object; an empty list
                        // matches nothing, because Contains is false for every row; null
                        // isTicketClosed returns open and closed tickets alike. For example,
                        // itemId 7, ids ["a","b"] and isTicketClosed false returns only the open
                        // rows of organization 7 whose AzureObjectId is "a" or "b". ToList runs
                        // the query before the context is disposed at the end of the using block.
                        return db.ConnectWiseMissingO365UserTicket
                            .Where(o => o.ItemId == itemId && (azureObjectIds == null || azureObjectIds.Contains(o.AzureObjectId)) && (isTicketClosed == null || o.IsTicketClosed == isTicketClosed))
                            .Select(item => item.ToConnectWiseMissingO365UserTicket())
                            .ToList();
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }
        
        public int AddConnectWiseSecurityComplianceBaselinePolicyTicket(ConnectWiseSecurityComplianceBaselinePolicyTicket connectWiseSecurityComplianceBaselinePolicyTicket)
        {
            using (_taskManager.StartTask("CONNECT_WISE", "ADD_SECURITY_COMPLIANCE_BASELINE_POLICY_TICKET"))
            {
                _taskManager.WriteParameter("OrgId", connectWiseSecurityComplianceBaselinePolicyTicket.ItemId);
                _taskManager.WriteParameter("SettingId", connectWiseSecurityComplianceBaselinePolicyTicket.SettingId);

                try
                {
                    // The domain ticket is mapped to its entity before the context is created, so
                    // a mapping failure never opens a database connection.
                    ConnectWiseSecurityComplianceBaselinePolicyTicketEntity itEntity = connectWiseSecurityComplianceBaselinePolicyTicket.ToConnectWiseSecurityComplianceBaselinePolicyTicketEntity();

                    using (var db = _dbContextFactory.Create())
                    {
                        db.Add(itEntity);
                        db.SaveChanges();

                        // Id is read only after SaveChanges, so any key the database generates is
                        // already on the entity when it is returned.
                        return itEntity.Id;
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public void UpdateConnectWiseSecurityComplianceBaselinePolicyTicket(ConnectWiseSecurityComplianceBaselinePolicyTicket connectWiseSecurityComplianceBaselinePolicyTicket)
        {
            using (_taskManager.StartTask("CONNECT_WISE", "UPDATE_SECURITY_COMPLIANCE_BASELINE_POLICY_TICKET"))
            {
                _taskManager.WriteParameter("OrgId", connectWiseSecurityComplianceBaselinePolicyTicket.ItemId);
                _taskManager.WriteParameter("SettingId", connectWiseSecurityComplianceBaselinePolicyTicket.SettingId);
                try
                {
                    // As in the Missing O365 update, Update writes every column, so the caller
                    // must pass a fully populated ticket rather than a partial one.
                    ConnectWiseSecurityComplianceBaselinePolicyTicketEntity itEntity = connectWiseSecurityComplianceBaselinePolicyTicket.ToConnectWiseSecurityComplianceBaselinePolicyTicketEntity();

                    using (var db = _dbContextFactory.Create())
                    {
                        db.Update(itEntity);
                        db.SaveChanges();
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public IEnumerable<ConnectWiseSecurityComplianceBaselinePolicyTicket> GetConnectWiseSecurityComplianceBaselinePolicyTickets(int itemId, bool? isTicketClosed, DateTime? updatedDate, SecurityComplianceBaselinePolicySetting? setting)
        {
            using (_taskManager.StartTask("CONNECT_WISE", "GET_SECURITY_COMPLIANCE_BASELINE_POLICY_TICKETS"))
            {
                _taskManager.WriteParameter("OrgId", itemId);
                _taskManager.WriteParameter("IsTicketClosed", isTicketClosed.HasValue ? isTicketClosed.Value.ToString(CultureInfo.InvariantCulture) : string.Empty);
                // The date is logged with the current culture's general format, so the text in the
                // log can differ between servers; the query itself uses the DateTime value, not
                // this text.
                _taskManager.WriteParameter("UpdatedDate", updatedDate.HasValue ? updatedDate.Value.ToString("G", CultureInfo.CurrentCulture) : string.Empty);
                _taskManager.WriteParameter("Setting", setting.HasValue ? setting.Value.GetDescription() : string.Empty);
                try
                {
                    using (var db = _dbContextFactory.Create())
                    {
                        // The query is built step by step on IQueryable, and each optional filter
                        // is added only when its argument has a value. All filters reach the
                        // database as one query.
                        var baselinePolicyPolicyTickets = db.ConnectWiseSecurityComplianceBaselinePolicyTicket.Where(o => o.ItemId == itemId);

                        if (isTicketClosed.HasValue)
                        {
                            baselinePolicyPolicyTickets = baselinePolicyPolicyTickets.Where(o => o.IsTicketClosed == isTicketClosed);
                        }

                        if (updatedDate.HasValue)
                        {
                            // The bound is inclusive: a ticket updated exactly at updatedDate is
                            // returned.
                            baselinePolicyPolicyTickets = baselinePolicyPolicyTickets.Where(o => o.UpdatedDate >= updatedDate);
                        }

                        if (setting.HasValue)
                        {
                            // SettingId is stored as a byte, so the enum is cast to byte to
                            // compare. An enum value above 255 would wrap in this cast.
                            baselinePolicyPolicyTickets = baselinePolicyPolicyTickets.Where(o => o.SettingId == (byte)setting);
                        }

                        // ToList materialises the rows inside the using block. Returning the bare
                        // query would leave it to run after the context is disposed.
                        return baselinePolicyPolicyTickets.Select(item => item.ToConnectWiseSecurityComplianceBaselinePolicyTicket()).ToList();
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task. Any exception from the client
        /// is swallowed and turns into false, so a lookup failure looks the same to callers as "not
        /// a member".
        /// </summary>
        public Task<bool> IsCwMember(string email)
        {
            try
            {
                var cwMemberIdentifier = GetConnectWiseApiClient().GetSystemMemberIdentifierByEmail(email);

                return Task.FromResult(cwMemberIdentifier != null);
            } 
            catch (Exception )
            {
                return Task.FromResult(false);
            }
        }

        public string GetConnectwiseMemberUsernameByEmail(string email)
        {
            using (_taskManager.StartTask("CONNECT_WISE", "GetConnectwiseUsernameByEmail"))
            {
                _taskManager.WriteParameter("email", email);

                try
                {
                    // The value returned as the username is the member identifier that ConnectWise
                    // gives for this email.
                    var cwMemberIdentifier = GetConnectWiseApiClient().GetSystemMemberIdentifierByEmail(email);

                    // A missing member is an error here, unlike in IsCwMember. The exception is
                    // written by the catch below and rethrown.
                    if (cwMemberIdentifier == null)
                        throw new InvalidOperationException("Cannot find related ConnectWise member by email: '" + email + "'.");

                    return cwMemberIdentifier;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public async Task<IDictionary<string, int>> GetConnectwiseMembersOpenedTicketsCount(List<string> ownerIdentifiersIds, List<int> boardsToRestrict, List<int> boardsToAllow)
        {
            // ownerIdentifiersIds must not be null, because Count is read while the task starts,
            // before the try block. `using var` keeps the task open until the awaited call
            // completes.
            using var task = _taskManager.StartTask("CONNECT_WISE", "GetConnectwiseMembersOpenedTicketsCount", $"{ownerIdentifiersIds.Count} members");
            _taskManager.WriteParameter("ids", string.Join(", ", ownerIdentifiersIds));

            try
            {
                // All owners go to the client in one batch call. The keys and counts of the
                // dictionary are whatever the client returns; this method does not reshape them.
                return await GetConnectWiseApiClient().GetOpenedTicketsCountByOwnersBatchAsync(ownerIdentifiersIds, boardsToRestrict, boardsToAllow);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }

        public async Task<IDictionary<string, int>> GetTicketCountsForMembersByContactEmail(List<string> ownerIdentifiersIds, string contactEmail)
        {
            // As in the counts method above, the owner list must be non-null because its Count
            // goes into the task title before the try block.
            using var task = _taskManager.StartTask("CONNECT_WISE", "GetTicketCountsForMembersByContactEmail", $"{ownerIdentifiersIds.Count} members for contact {contactEmail}");

            _taskManager.WriteParameter("ids", string.Join(", ", ownerIdentifiersIds));
            _taskManager.WriteParameter("contactEmail", contactEmail);
            try
            {
                return await GetConnectWiseApiClient().GetTicketCountsForMembersByContactEmailBatchAsync(ownerIdentifiersIds, contactEmail);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }

        public async Task<IList<ConnectWiseApiTicket>> GetOpenedTicketsForMemberByContactEmail(string ownerIdentifier, string contactEmail)
        {
            using var task = _taskManager.StartTask("CONNECT_WISE", "GetOpenedTicketsForMemberByContactEmailAsync", $"{ownerIdentifier} members for contact {contactEmail}");
            // The single identifier is written under the same "ids" parameter name that the batch
            // methods use, so log entries line up across these methods.
            _taskManager.WriteParameter("ids", string.Join(", ", new[] { ownerIdentifier }));
            _taskManager.WriteParameter("contactEmail", contactEmail);
            try
            {
                return await GetConnectWiseApiClient().GetOpenedTicketsForMemberByContactEmailAsync(ownerIdentifier, contactEmail);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }

        public ConnectWiseSystemMember GetSystemMemberByIdentifier(string identifier)
        {
            using var task = _taskManager.StartTask("CONNECT_WISE", nameof(GetSystemMemberByIdentifier), $"Get ConnectwiseMember by Id: {identifier}");
            _taskManager.WriteParameter("identifier", identifier);

            try
            {
                // The cache key combines the type name and the identifier; identifier "42" gives
                // "ConnectWiseSystemMember_42". A cache hit returns the stored object itself, and
                // the API is not called.
                var cacheKey = $"{nameof(ConnectWiseSystemMember)}_{identifier}";
                if (_memoryCache.TryGetValue(cacheKey, out ConnectWiseSystemMember cachedMember))
                {
                    _taskManager.Write("Member found in cache");
                    return cachedMember;
                }


                var member = GetConnectWiseApiClient().GetSystemMemberByIdentifier(identifier);

                // A null member from the API maps to null. Email takes the first non-null of
                // primary, office, mobile and home, else "". A null InactiveFlag counts as active,
                // and a null calendar sync flag counts as disabled. The mailbox falls back to
                // MapiName when there is no Office 365 name.
                var mappedMember = member == null
                    ? null
                    : new ConnectWiseSystemMember()
                    {
                        Identifier = member.Identifier, 
                        Email = member.PrimaryEmail ?? member.OfficeEmail ?? member.MobileEmail ?? member.HomeEmail ?? "",
                        FirstName = member.FirstName, 
                        LastName = member.LastName, 
                        IsActive = member.InactiveFlag != true, 
                        CalendarSyncEnabled = member.CalendarSyncIntegrationFlag.GetValueOrDefault(), 
                        CalendarSyncDirectionId = member.DirectionalSync?.Id, 
                        CalendarSyncDirectionName = member.DirectionalSync?.Name, 
                        Office365UserId = member.Office365?.Id, 
                        Office365Mailbox = member.Office365?.Name ?? member.MapiName
                    };
                // Only members that were found are cached, so an unknown identifier is asked from
                // ConnectWise again on every call.
                if (mappedMember != null)
                {
                    _taskManager.Write("Adding to cache");
                    // The 15-minute lifetime runs from the time of this Set; reads do not extend
                    // it. Changes made in ConnectWise within that window are not seen here.
                    _memoryCache.Set(cacheKey, mappedMember, TimeSpan.FromMinutes(15));
                }

                _taskManager.Write($"Member get from CW {mappedMember != null}");
                return mappedMember;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }

        public ConnectWiseSystemMember GetSystemMemberByEmail(string email)
        {
            using var task = _taskManager.StartTask("CONNECT_WISE", nameof(GetSystemMemberByEmail), $"Get ConnectWise member by email: {email}");

            // A null, empty or whitespace email returns null without calling ConnectWise. The task
            // has already been started, so it is still recorded and disposed.
            if (string.IsNullOrWhiteSpace(email)) return null;

            try
            {
                // Two lookups: the email is resolved to an identifier here, then
                // GetSystemMemberByIdentifier loads the details, using its cache when it can.
                var memberIdentifiers = GetConnectWiseApiClient().GetSystemMemberIdentifierByEmail(email);

                if (string.IsNullOrEmpty(memberIdentifiers)) return null;

                // This call opens its own nested task and writes its own errors, so a failure
                // there is logged by both methods.
                return GetSystemMemberByIdentifier(memberIdentifiers);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }

        public int CreateTicket(string contactFirstName, string contactLastName, string contactEmail, string subject, string description)
        {
            using (_taskManager.StartTask("CONNECT_WISE", "CREATE_TICKET"))
            {
                _taskManager.WriteParameter("contactEmail", contactEmail);

                // Stays 0 only until CreateTicket succeeds. Every failure path rethrows, so 0 is
                // never returned.
                var ticketId = 0;

                try
                {
                    _taskManager.Write("Fetching dbAccount");
                    // Order matters: account by email, then its organization, then the package
                    // owner, whose ConnectWise company id sets where the ticket goes.
                    var dbAccount = _organizationController.Value.GetAccountByEmail(contactEmail);

                    if (dbAccount == null)
                        throw new InvalidOperationException($"Cannot find account by email: '{contactEmail}'.");

                    _taskManager.Write("Fetching organization");
                    var organization = _organizationController.Value.GetOrganization(dbAccount.ItemId);

                    var organizationPackageOwner = _packageController.Value.GetPackageOwner(organization.PackageId);

                    // A blank company id stops the flow before any ConnectWise call is made.
                    if (string.IsNullOrWhiteSpace(organizationPackageOwner.ConnectWiseCompanyId))
                        throw new InvalidOperationException(
                            $"Customer has no {nameof(organizationPackageOwner.ConnectWiseCompanyId)} set. PackageId: {organization.PackageId}");

                    // The company is fetched only to check that it exists; its fields are not used
                    // below.
                    var company = GetConnectWiseApiClient().GetCompany(organizationPackageOwner.ConnectWiseCompanyId);

                    if (company == null)
                        throw new InvalidOperationException(
                            $"Cannot find related ConnectWise company by identifier: '{organizationPackageOwner.ConnectWiseCompanyId}'.");

                    var cwCompanyContact = GetConnectWiseApiClient().GetCompanyContactByEmail(organizationPackageOwner.ConnectWiseCompanyId, contactEmail);

                    // When the email has no contact in the company, one is created from the given
                    // names and then read back to obtain its id. If the read-back still finds
                    // nothing, the ticket is created without a contact id.
                    if (cwCompanyContact == null)
                    {
                        var cwContact = new ConnectWiseApiCompanyContact()
                        {
                            CompanyIdentifier = organizationPackageOwner.ConnectWiseCompanyId,
                            Email = contactEmail,
                            FirstName = contactFirstName,
                            LastName = contactLastName,
                            Inactive = false
                        };

                        GetConnectWiseApiClient().CreateCompanyContact(cwContact);

                        cwCompanyContact = GetConnectWiseApiClient().GetCompanyContactByEmail(organizationPackageOwner.ConnectWiseCompanyId, contactEmail);
                    }

                    var ticket = new ConnectWiseApiCreateTicketModel()
                    {
                        CompanyIdentifier = cwCompanyContact?.CompanyIdentifier ?? organizationPackageOwner.ConnectWiseCompanyId,
                        ContactId = cwCompanyContact?.Id,
                        ContactPhoneNumber = cwCompanyContact?.MobileNumber ?? cwCompanyContact?.DirectPhone,
                        ContactEmailAddress = contactEmail,
                        Summary = subject,
                        InitialDescription = description
                    };

                    ticketId = GetConnectWiseApiClient().CreateTicket(ticket);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }

                return ticketId;
            }
        }
        public int CreateTicket(ConnectWiseApiCreateTicketModel ticketModel)
        {
            // Without an email the model goes to ConnectWise as given. With one, a matching
            // contact in the model's company sets ContactId on the caller's model object; if none
            // is found, any ContactId already set stays. Unlike the other CreateTicket, this path
            // opens no task and logs nothing.
            if (!string.IsNullOrEmpty(ticketModel.ContactEmailAddress))
            {
                var cwCompanyContact = GetConnectWiseApiClient().GetCompanyContactByEmail(ticketModel.CompanyIdentifier, ticketModel.ContactEmailAddress);

                if (cwCompanyContact != null)
                {
                    ticketModel.ContactId = cwCompanyContact.Id;
                }
            }

            return GetConnectWiseApiClient().CreateTicket(ticketModel);
        }

        public async Task<int> CreateTicketAsync(ConnectWiseApiCreateTicketModel ticketModel)
        {
            // Same contact matching as the synchronous overload, but it awaits the async client
            // calls and also changes the caller's model.
            if (!string.IsNullOrEmpty(ticketModel.ContactEmailAddress))
            {
                var cwCompanyContact = await GetConnectWiseApiClient().GetCompanyContactByEmailAsync(ticketModel.CompanyIdentifier, ticketModel.ContactEmailAddress);

                if (cwCompanyContact != null)
                {
                    ticketModel.ContactId = cwCompanyContact.Id;
                }
            }

            return await GetConnectWiseApiClient().CreateTicketAsync(ticketModel);
        }
        
        public List<string> GetTicketAllowedStatuses(int ticketId)
        {
            using (_taskManager.StartTask("CONNECT_WISE", "GET_TICKET_ALLOWED_STATUSES"))
            {
                _taskManager.WriteParameter("ticketId", ticketId);

                var result = new List<string>();

                try
                {
                    // A missing ticket raises ObjectNotFoundException, which the catch writes and
                    // rethrows.
                    var ticket = GetConnectWiseApiClient().GetTicket(ticketId);
                    if (ticket == null)
                        throw new ObjectNotFoundException($"Ticket with ID = {ticketId} was not found in ConnectWise.");

                    // The allowed statuses are those of the board the ticket sits on, so the
                    // ticket must be read first to learn its board id. Names are added in the
                    // order the client returns them.
                    var boardStatuses = GetConnectWiseApiClient().GetBoardStatuses(ticket.Board.Id);

                    foreach (var status in boardStatuses)
                    {
                        result.Add(status.Name);
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }

                return result;
            }
        }

        public async Task UpdateTicketPriority(int ticketId, string newPriority, ConnectWiseApiTicketSeverity? newSeverity, ConnectWiseApiTicketImpact? newImpact)
        {
            using var task = _taskManager.StartTask("CONNECT_WISE", "UPDATE_TICKET_PRIORITY", ticketId.ToString(CultureInfo.CurrentCulture));

            try
            {
                _taskManager.Write($"Updating Ticket {ticketId} with {nameof(newPriority)} '{newPriority}', {nameof(newSeverity)} '{newSeverity}, {nameof(newImpact)} '{newImpact}'");
                // Only Id, PriorityName, Severity and Impact are set on the model. How the fields
                // left unset are treated is decided by UpdateTicketSkipMissedProperties.
                var model = new ConnectWiseApiUpdateTicketModel()
                {
                    Id = ticketId,
                    PriorityName = newPriority,
                    Severity = newSeverity,
                    Impact = newImpact
                };

                await GetConnectWiseApiClient().UpdateTicketSkipMissedProperties(model);
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e, $"{nameof(UpdateTicketPriority)} error");
                throw;
            }
        }

        public async Task UpdateTicketSummary(int ticketId, string newSummary)
        {
            using var task = _taskManager.StartTask("CONNECT_WISE", "UPDATE_TICKET_SUMMARY", ticketId.ToString(CultureInfo.CurrentCulture));

            try
            {
                _taskManager.Write($"Updating Ticket {ticketId} with new Summary '{newSummary}'");
                // Only Id and Summary are set, and the remaining fields are left to
                // UpdateTicketSkipMissedProperties.
                var model = new ConnectWiseApiUpdateTicketModel()
                {
                    Id = ticketId,
                    Summary = newSummary
                };

                await GetConnectWiseApiClient().UpdateTicketSkipMissedProperties(model);
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e, $"{nameof(UpdateTicketSummary)} error");
                throw;
            }
        }

        public async Task DeleteTicketTask(int ticketId, int taskId)
        {
            using var task = _taskManager.StartTask("CONNECT_WISE", "DELETE_TICKET_TASK", ticketId.ToString(CultureInfo.CurrentCulture));

            try
            {
                _taskManager.Write($"Deleting Ticket {ticketId} Task {taskId}");
                await GetConnectWiseApiClient().DeleteTicketTask(ticketId, taskId);
            }
            catch (ApiException ex) when (ex.StatusCode == 404)
            {
                _taskManager.Write($"Ticket {ticketId} has no task {taskId} to delete (ConnectWise answered 404).");
                throw TicketTaskNotFound(ticketId, taskId);
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e, $"{nameof(DeleteTicketTask)} error");
                throw;
            }
        }

        // ConnectWise answered 404 to the task delete: the task does not exist on the ticket.
        // It is reported as a caller-facing error with status 400.
        internal static InvalidOperationException TicketTaskNotFound(int ticketId, int taskId) =>
            CallerFacingError.Mark(
                new InvalidOperationException(
                    $"Task {taskId} was not found on ticket {ticketId} (ConnectWise 404 NotFound): it was already deleted, or it belongs to a child ticket."),
                StatusCodes.Status400BadRequest);

        public async Task RemoveTicketTasks(int ticketId)
        {
            using var task = _taskManager.StartTask("CONNECT_WISE", "REMOVE_TICKET_TASKS", ticketId.ToString(CultureInfo.CurrentCulture));

            try
            {
                _taskManager.Write($"Removing Ticket {ticketId} Tasks'");
                // The removal of every task on the ticket is left to the client in one call; this
                // method adds only the task logging and error handling.
                await GetConnectWiseApiClient().RemoveTicketTasks(ticketId);
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e, $"{nameof(RemoveTicketTasks)} error");
                throw;
            }
        }
    }
}
