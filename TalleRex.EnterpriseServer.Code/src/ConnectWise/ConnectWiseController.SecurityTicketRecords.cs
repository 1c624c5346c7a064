/*
 * Two kinds of work live in this part of the controller. The first handles a deleted user's
 * ConnectWise contact: it moves each of that contact's open tickets to the company default
 * contact, can also change their status, and adds a note before marking the contact inactive. The
 * second is a set of add, update and query methods for risky users, risky sign-ins, expiring Apple
 * certificates, expiring Apple VPP tokens, global admins without MFA, and missing O365 user
 * tickets. Each of these methods opens a `_taskManager` task, logs its parameters, maps between
 * models and entities through `EsMapper`, and uses its own short-lived database context. Errors
 * are logged and then rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.ConnectWise
{
    public partial class ConnectWiseController : IConnectWiseController
    {
        /// <summary>
        /// Update ConnectWise contact for deleted user.
        /// Update related tickets if contact moved to inactive state.
        /// </summary>
        public void UpdateConnectWiseContactForDeletedUserInternal(ConnectWisePolicySettingsModel connectWisePolicySettings, ConnectWiseApiClient connectWiseApiClient, ConnectWiseApiCompany connectWiseCompany, OrganizationUser user)
        {
            // The contact is looked up by the company's `Identifier` and the user's primary email.
            // If no contact is found, or it is already inactive, nothing else happens: tickets are
            // not touched and the inactive flag is not written again.
            var connectWiseContact = connectWiseApiClient.GetCompanyContactByEmail(connectWiseCompany.Identifier, user.PrimaryEmailAddress);
            if (connectWiseContact != null && !connectWiseContact.Inactive)
            {
                // The ticket query uses the company's numeric `Id`, whereas the contact lookup
                // above used its `Identifier`.
                var tickets = connectWiseApiClient.GetTicketsByContact(connectWiseCompany.Id, connectWiseContact.Id);
                // When there are no tickets, the loop is skipped but the contact is still marked
                // inactive at the end.
                if (tickets != null && tickets.Any())
                {
                    foreach(var ticket in tickets)
                    {
                        // Each ticket has its own try block. A failure on one ticket is logged and
                        // the loop moves to the next, and the contact is still flagged inactive
                        // afterwards.
                        try
                        {
                            // Both the board and the status are needed. The board id is used to
                            // fetch the board's statuses, and the status id is matched against
                            // them.
                            if (ticket.Board == null || ticket.Status == null)
                            {
                                _taskManager.WriteWarning($"Cannot retrieve board or status for ticketId:'{ticket.Id}'. AccountId:'{user.AccountId}'.");
                                continue;
                            }

                            // Statuses are fetched again for every ticket, even when several
                            // tickets share a board.
                            var boardStatuses = connectWiseApiClient.GetBoardStatuses(ticket.Board.Id);
                            var status = boardStatuses.FirstOrDefault(x => x.Id == ticket.Status.Id);
                            // Only tickets whose current status is found on the board and is not a
                            // closed status are changed. Closed tickets, and tickets with a status
                            // the board does not list, are left exactly as they are.
                            if (status == null || status.ClosedStatus)
                                continue;

                            // This stays null when no inactive-contact status name is configured,
                            // or when the configured name is not on this ticket's board. The same
                            // null then picks the plain "contact went inactive" note below.
                            int? ticketStatusId = null;
                            if (!string.IsNullOrWhiteSpace(connectWisePolicySettings.InactiveContactTicketStatusName))
                            {
                                // The names are compared after trimming and without regard to
                                // case, and the first match wins. For example, a setting of "
                                // Waiting " matches a board status named "waiting".
                                var inactiveContactTicketStatus = boardStatuses.FirstOrDefault(x => string.Equals(x.Name.Trim(),
                                    connectWisePolicySettings.InactiveContactTicketStatusName.Trim(), StringComparison.InvariantCultureIgnoreCase));

                                if (inactiveContactTicketStatus != null)
                                    ticketStatusId = inactiveContactTicketStatus.Id;
                                else
                                    _taskManager.WriteWarning($"Status of ticket will not be updated. Cannot find related status '{connectWisePolicySettings.InactiveContactTicketStatusName}' at board '{ticket.Board.Name}'.");
                            }

                            // The ticket's contact is replaced with the company's default contact
                            // id, or null if the company has no default contact. The status id may
                            // be null, as described above.
                            connectWiseApiClient.UpdateTicketStatusAndContact(ticket.Id, ticketStatusId, connectWiseCompany.DefaultContact?.Id);
                            // The note text shows whether the status was changed: it uses the
                            // status-changed note when a target status id was found, and the plain
                            // contact-inactive note otherwise. The note is added as a discussion
                            // entry.
                            connectWiseApiClient.AddTicketNote(new ConnectWiseApiAddTicketNoteModel()
                            {
                                TicketId = ticket.Id,
                                Text = ticketStatusId.HasValue ? TicketNote_StatusWasChangedBecauseContactWentInactive : TicketNote_ContactWentInactive,
                                MarkAsDiscussion = true
                            });
                        }
                        catch (Exception ex)
                        {
                            // The error is logged with the ticket id and the user's account id and
                            // is not rethrown, so the loop continues.
                            _taskManager.WriteError(ex, $"Error on updating related ticket for contact. TicketId:'{ticket.Id}'. AccountId:'{user.AccountId}'.");
                        }
                    }
                }

                // This runs after every ticket has been tried, whatever the per-ticket outcome. An
                // exception from the contact or ticket lookups above would escape the method and
                // skip this step.
                connectWiseApiClient.UpdateCompanyContactInactiveFlag(connectWiseContact.Id, true);
            }
        }

        /// <summary>
        /// Saves a new risky-user record for an organization and returns the entity's `Id` as it
        /// stands after `SaveChanges`.
        /// </summary>
        public int AddConnectWiseRiskyUser(ConnectWiseRiskyUser connectWiseRiskyUser)
        {
            // The task scope wraps the logging and the save, and it is disposed when the method
            // returns or throws.
            using (_taskManager.StartTask("CONNECT_WISE", "ADD_RISKY_USER"))
            {
                _taskManager.WriteParameter("OrgId", connectWiseRiskyUser.ItemId);
                _taskManager.WriteParameter("RiskyUserId", connectWiseRiskyUser.RiskyUserId);

                try
                {
                    // The model is mapped to an entity before the context is created, so a mapping
                    // failure is logged through the same catch.
                    var item = EsMapper.ToConnectWiseRiskyUserEntity(connectWiseRiskyUser);

                    using (var _cntx = _dbContextFactory.Create())
                    {
                        _cntx.Add(item);
                        _cntx.SaveChanges();
                        return item.Id;
                    }
                }
                catch (Exception ex)
                {
                    // `throw;` keeps the original stack trace, so the caller sees the real failure
                    // after it has been logged here.
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the risky users of one organization (`itemId`). A null id list means no id
        /// filter, while an empty list matches nothing. For example, `itemId` 5 with a null list
        /// returns every row whose `ItemId` is 5.
        /// </summary>
        public List<ConnectWiseRiskyUser> GetConnectWiseRiskyUsers(int itemId, List<Guid> riskyUserIds)
        {
            using (_taskManager.StartTask("CONNECT_WISE", "GET_RISKY_USERS"))
            {
                _taskManager.WriteParameter("OrgId", itemId);
                // Null and an empty list both log as an empty string, so this parameter log cannot
                // tell them apart.
                _taskManager.WriteParameter("RiskyUserIds", riskyUserIds != null ? string.Join(",", riskyUserIds.ToArray()) : string.Empty);

                try
                {
                    using (var _cntx = _dbContextFactory.Create())
                    {
                        // `ToList` runs the query while the context is still open, so the caller
                        // receives materialized models rather than a query tied to a disposed
                        // context.
                        return _cntx.ConnectWiseRiskyUser
                            .Where(o => o.ItemId == itemId && (riskyUserIds == null || riskyUserIds.Contains(o.RiskyUserId)))
                            .Select(item => EsMapper.ToConnectWiseRiskyUser(item)).ToList();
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
        /// Same add pattern as for risky users, keyed by a sign-in id.
        /// </summary>
        public int AddConnectWiseRiskySignIn(ConnectWiseRiskySignIn connectWiseRiskySignIn)
        {
            using (_taskManager.StartTask("CONNECT_WISE", "ADD_RISKY_SIGNIN"))
            {
                _taskManager.WriteParameter("OrgId", connectWiseRiskySignIn.ItemId);
                _taskManager.WriteParameter("RiskySignInId", connectWiseRiskySignIn.RiskySignInId);

                try
                {
                    var item = EsMapper.ToConnectWiseRiskySignInEntity(connectWiseRiskySignIn);

                    using (var _cntx = _dbContextFactory.Create())
                    {
                        _cntx.Add(item);
                        _cntx.SaveChanges();
                        return item.Id;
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
        /// Sign-in ids are strings here. A null list returns all sign-ins of the organization, and
        /// an empty list returns none.
        /// </summary>
        public List<ConnectWiseRiskySignIn> GetConnectWiseRiskySignIns(int itemId, List<string> riskySignInIds)
        {
            using (_taskManager.StartTask("CONNECT_WISE", "GET_RISKY_SIGNINS"))
            {
                _taskManager.WriteParameter("OrgId", itemId);
                _taskManager.WriteParameter("RiskySignInIds", riskySignInIds != null ? string.Join(",", riskySignInIds.ToArray()) : string.Empty);

                try
                {
                    using (var _cntx = _dbContextFactory.Create())
                    {
                        // The results are materialized before the context is disposed.
                        return _cntx.ConnectWiseRiskySignIn
                            .Where(o => o.ItemId == itemId && (riskySignInIds == null || riskySignInIds.Contains(o.RiskySignInId)))
                            .Select(item => EsMapper.ToConnectWiseRiskySignIn(item)).ToList();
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
        /// Adds an expiring Apple certificate record and returns its `Id` after saving.
        /// </summary>
        public int AddConnectWiseExpiringAppleCertificate(ConnectWiseExpiringAppleCertificate connectWiseExpiringAppleCertificate)
        {
            using (_taskManager.StartTask("CONNECT_WISE", "ADD_EXPIRING_APPLE_CERTIFICATE"))
            {
                _taskManager.WriteParameter("OrgId", connectWiseExpiringAppleCertificate.ItemId);
                _taskManager.WriteParameter("ExpiringAppleCertificateId", connectWiseExpiringAppleCertificate.ExpiringAppleCertificateId);

                try
                {
                    var item = EsMapper.ToConnectWiseExpiringAppleCertificateEntity(connectWiseExpiringAppleCertificate);

                    using (var _cntx = _dbContextFactory.Create())
                    {
                        _cntx.Add(item);
                        _cntx.SaveChanges();
                        return item.Id;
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
        /// The model is mapped to a new entity and passed to `Update`, so the record to change is
        /// chosen by the model's `Id`. That `Id` is logged below for tracing.
        /// </summary>
        public void UpdateConnectWiseExpiringAppleCertificate(ConnectWiseExpiringAppleCertificate connectWiseExpiringAppleCertificate)
        {
            using (_taskManager.StartTask("CONNECT_WISE", "UPDATE_EXPIRING_APPLE_CERTIFICATE"))
            {
                _taskManager.WriteParameter("OrgId", connectWiseExpiringAppleCertificate.ItemId);
                _taskManager.WriteParameter("Id", connectWiseExpiringAppleCertificate.Id);

                try
                {
                    var item = EsMapper.ToConnectWiseExpiringAppleCertificateEntity(connectWiseExpiringAppleCertificate);

                    using (var _cntx = _dbContextFactory.Create())
                    {
                        // The whole mapped entity is handed to the context, not just the changed
                        // fields, so the model passed in should carry every field's current value.
                        _cntx.Update(item);
                        _cntx.SaveChanges();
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
        /// Three filters are combined with AND. The organization filter is always applied. The id
        /// list applies only when it is not null, and `isTicketClosed` applies only when it has a
        /// value. For example, (7, null, false) returns every record of organization 7 whose ticket
        /// is still open.
        /// </summary>
        public List<ConnectWiseExpiringAppleCertificate> GetConnectWiseExpiringAppleCertificates(int itemId, List<string> expiringAppleCertificateIds, bool? isTicketClosed)
        {
            using (_taskManager.StartTask("CONNECT_WISE", "GET_EXPIRING_APPLE_CERTIFICATES"))
            {
                _taskManager.WriteParameter("OrgId", itemId);
                _taskManager.WriteParameter("ExpiringAppleCertificateIds", expiringAppleCertificateIds != null ? string.Join(",", expiringAppleCertificateIds.ToArray()) : string.Empty);
                // Logged as "True" or "False", or as an empty string when there is no closed-state
                // filter.
                _taskManager.WriteParameter("IsTicketClosed", isTicketClosed.HasValue ? isTicketClosed.Value.ToString() : string.Empty);

                try
                {
                    using (var _cntx = _dbContextFactory.Create())
                    {
                        // The results are materialized before the context is disposed.
                        return _cntx.ConnectWiseExpiringAppleCertificate
                            .Where(o => o.ItemId == itemId && (expiringAppleCertificateIds == null || expiringAppleCertificateIds.Contains(o.ExpiringAppleCertificateId)) && (isTicketClosed == null || o.IsTicketClosed == isTicketClosed))
                            .Select(item => EsMapper.ToConnectWiseExpiringAppleCertificate(item)).ToList();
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
        /// Adds an expiring Apple VPP token record and returns its `Id` after saving.
        /// </summary>
        public int AddConnectWiseExpiringAppleVppToken(ConnectWiseExpiringAppleVppToken connectWiseExpiringAppleVppToken)
        {
            using (_taskManager.StartTask("CONNECT_WISE", "ADD_EXPIRING_APPLE_VPP_TOKEN"))
            {
                _taskManager.WriteParameter("OrgId", connectWiseExpiringAppleVppToken.ItemId);
                _taskManager.WriteParameter("AppleVppTokenId", connectWiseExpiringAppleVppToken.AppleVppTokenId);

                try
                {
                    var item = EsMapper.ToConnectWiseExpiringAppleVppTokenEntity(connectWiseExpiringAppleVppToken);

                    using (var _cntx = _dbContextFactory.Create())
                    {
                        _cntx.Add(item);
                        _cntx.SaveChanges();
                        return item.Id;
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
        /// Uses the same whole-entity update as the certificate method, identified by the model's
        /// `Id`.
        /// </summary>
        public void UpdateConnectWiseExpiringAppleVppToken(ConnectWiseExpiringAppleVppToken connectWiseExpiringAppleVppToken)
        {
            using (_taskManager.StartTask("CONNECT_WISE", "UPDATE_EXPIRING_APPLE_VPP_TOKEN"))
            {
                _taskManager.WriteParameter("OrgId", connectWiseExpiringAppleVppToken.ItemId);
                _taskManager.WriteParameter("Id", connectWiseExpiringAppleVppToken.Id);

                try
                {
                    var item = EsMapper.ToConnectWiseExpiringAppleVppTokenEntity(connectWiseExpiringAppleVppToken);

                    using (var _cntx = _dbContextFactory.Create())
                    {
                        _cntx.Update(item);
                        _cntx.SaveChanges();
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
        /// Uses the same three-part filter as the certificate query, matched on `AppleVppTokenId`.
        /// A null list or a null `isTicketClosed` removes that filter.
        /// </summary>
        public List<ConnectWiseExpiringAppleVppToken> GetConnectWiseExpiringAppleVppTokens(int itemId, List<string> appleVppTokenIds, bool? isTicketClosed)
        {
            using (_taskManager.StartTask("CONNECT_WISE", "GET_EXPIRING_APPLE_VPP_TOKENS"))
            {
                _taskManager.WriteParameter("OrgId", itemId);
                _taskManager.WriteParameter("AppleVppTokenIds", appleVppTokenIds != null ? string.Join(",", appleVppTokenIds.ToArray()) : string.Empty);
                _taskManager.WriteParameter("IsTicketClosed", isTicketClosed.HasValue ? isTicketClosed.Value.ToString() : string.Empty);

                try
                {
                    using (var _cntx = _dbContextFactory.Create())
                    {
                        // The query is run with `ToList` before the context goes out of scope.
                        return _cntx.ConnectWiseExpiringAppleVppToken
                            .Where(o => o.ItemId == itemId && (appleVppTokenIds == null || appleVppTokenIds.Contains(o.AppleVppTokenId)) && (isTicketClosed == null || o.IsTicketClosed == isTicketClosed))
                            .Select(item => EsMapper.ToConnectWiseExpiringAppleVppToken(item)).ToList();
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
        /// Adds a record for a global admin without MFA, keyed in the log by `UserId`, and returns
        /// the saved `Id`.
        /// </summary>
        public int AddConnectWiseGlobalAdminWithoutMfa(ConnectWiseGlobalAdminWithoutMfa connectWiseGlobalAdminWithoutMfa)
        {
            using (_taskManager.StartTask("CONNECT_WISE", "ADD_GLOBAL_ADMIN_WITHOUT_MFA"))
            {
                _taskManager.WriteParameter("OrgId", connectWiseGlobalAdminWithoutMfa.ItemId);
                _taskManager.WriteParameter("UserId", connectWiseGlobalAdminWithoutMfa.UserId);

                try
                {
                    var item = EsMapper.ToConnectWiseGlobalAdminWithoutMfaEntity(connectWiseGlobalAdminWithoutMfa);
                    using (var _cntx = _dbContextFactory.Create())
                    {
                        _cntx.Add(item);
                        _cntx.SaveChanges();
                        return item.Id;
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
        /// Replaces the stored record that has the model's `Id` with the mapped entity.
        /// </summary>
        public void UpdateConnectWiseGlobalAdminWithoutMfa(ConnectWiseGlobalAdminWithoutMfa connectWiseGlobalAdminWithoutMfa)
        {
            using (_taskManager.StartTask("CONNECT_WISE", "UPDATE_GLOBAL_ADMIN_WITHOUT_MFA"))
            {
                _taskManager.WriteParameter("OrgId", connectWiseGlobalAdminWithoutMfa.ItemId);
                _taskManager.WriteParameter("Id", connectWiseGlobalAdminWithoutMfa.Id);

                try
                {
                    var item = EsMapper.ToConnectWiseGlobalAdminWithoutMfaEntity(connectWiseGlobalAdminWithoutMfa);

                    using (var _cntx = _dbContextFactory.Create())
                    {
                        _cntx.Update(item);
                        _cntx.SaveChanges();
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
        /// Filters on organization, on optional user ids and on an optional ticket-closed state. A
        /// null value for either optional filter lets every row through for that condition.
        /// </summary>
        public List<ConnectWiseGlobalAdminWithoutMfa> GetConnectWiseGlobalAdminsWithoutMfa(int itemId, List<string> userIds, bool? isTicketClosed)
        {
            using (_taskManager.StartTask("CONNECT_WISE", "GET_GLOBAL_ADMINS_WITHOUT_MFA"))
            {
                _taskManager.WriteParameter("OrgId", itemId);
                _taskManager.WriteParameter("UserIds", userIds != null ? string.Join(",", userIds.ToArray()) : string.Empty);
                _taskManager.WriteParameter("IsTicketClosed", isTicketClosed.HasValue ? isTicketClosed.Value.ToString() : string.Empty);

                try
                {
                    using (var _cntx = _dbContextFactory.Create())
                    {
                        // The results are materialized inside the `using` block so the context is
                        // still open while rows are read.
                        return _cntx.ConnectWiseGlobalAdminWithoutMfa
                            .Where(o => o.ItemId == itemId && (userIds == null || userIds.Contains(o.UserId)) && (isTicketClosed == null || o.IsTicketClosed == isTicketClosed))
                            .Select(item => EsMapper.ToConnectWiseGlobalAdminWithoutMfa(item)).ToList();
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
        /// Adds a missing-O365-user ticket record, logged by its Azure object id, and returns the
        /// saved `Id`.
        /// </summary>
        public int AddConnectWiseMissingO365UserTicket(ConnectWiseMissingO365UserTicket ticket)
        {
            using (_taskManager.StartTask("CONNECT_WISE", "ADD_MISSING_O365_USER_TICKET"))
            {
                _taskManager.WriteParameter("OrgId", ticket.ItemId);
                _taskManager.WriteParameter("AzureObjectId", ticket.AzureObjectId);

                try
                {
                    var item = EsMapper.ToConnectWiseMissingO365UserTicketEntity(ticket);
                    using (var _cntx = _dbContextFactory.Create())
                    {
                        _cntx.Add(item);
                        _cntx.SaveChanges();
                        return item.Id;
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged under this task and then rethrown unchanged to the
                    // caller.
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }
    }
}
