/*
 * Keeps ConnectWise ticket-tracking rows in the database through EF Core contexts made by
 * _dbContextFactory. Oversized mailbox tickets are upserted by ticket id, flagged as orphan when
 * their ticket id is missing from a supplied list, and read back without orphans. Three kinds of
 * domain issue records are stored: incorrect DNS servers, email security configuration and missing
 * domain records. All three get add and update, and the first two also get a filtered read. Each
 * method creates its own context, runs inside a task opened by _taskManager.StartTask, writes any
 * failure to that task and rethrows it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;

namespace TalleRex.EnterpriseServer.Code.ConnectWise;

public partial class ConnectWiseController : IConnectWiseController
{
    /// <summary>
    /// Upserts oversized mailbox tickets by TicketId. A matching non-orphan row gets only
    /// ResolvedDate and IsTicketClosed copied from the input, and all other input fields are
    /// ignored. Inputs without a match are added as the very objects passed in. An input whose
    /// TicketId matches only an orphan row is inserted as a new row, because orphans are never
    /// loaded.
    /// </summary>
    public async Task UpdateOversizedMailboxes(List<ConnectWiseOversizedMailboxEntity> connectWiseOversizedMailboxes)
    {
        // Disposing the task scope ends the task, whether the body finishes normally or throws.
        using (_taskManager.StartTask("CONNECT_WISE", "UPDATE_CONNECT_WISE_OVERSIZED_MAILBOXES"))
        {
            try
            {
                await using var dbContext = _dbContextFactory.Create();
                // Loaded once and tracked, so updates made to these objects in the loop are saved
                // by the single SaveChangesAsync below.
                var dbTickets = dbContext.ConnectWiseOversizedMailbox
                    .Where(x => x.IsOrphan == false)
                    .ToList();

                foreach (var oversizedMailbox in connectWiseOversizedMailboxes)
                {
                    // Linear scan of the in-memory list. Only the first row with a given TicketId
                    // is updated. The list is not refreshed after Add, so two inputs with the same
                    // new TicketId are both inserted.
                    var dbTicket = dbTickets.FirstOrDefault(x => x.TicketId == oversizedMailbox.TicketId);

                    if (dbTicket is null)
                    {
                        dbContext.ConnectWiseOversizedMailbox.Add(oversizedMailbox);
                    }
                    else
                    {
                        dbTicket.ResolvedDate = oversizedMailbox.ResolvedDate;
                        dbTicket.IsTicketClosed = oversizedMailbox.IsTicketClosed;
                    }
                }

                // One save commits all inserts and updates together, so a failure leaves none of
                // them stored.
                await dbContext.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                // A bare throw keeps the original stack trace for the caller after the error is
                // recorded on the task.
                throw;
            }
        }
    }

    /// <summary>
    /// Marks as orphan every non-orphan row whose TicketId is not in cwExistingTicketIds. Rows are
    /// never deleted, only flagged. If the list is empty, every non-orphan row is flagged.
    /// </summary>
    public async Task CleanOrphanOversizedMailboxes(List<int> cwExistingTicketIds)
    {
        using (_taskManager.StartTask("CONNECT_WISE", "CLEAN_ORPHAN_CONNECT_WISE_OVERSIZED_MAILBOXES"))
        {
            try
            {
                await using var dbContext = _dbContextFactory.Create();
                var dataInDb = dbContext.ConnectWiseOversizedMailbox
                    .Where(x => x.IsOrphan == false)
                    .ToList();

                // Left outer join of the rows against the id list. A row with no match gets one
                // pairing with default(int) = 0, which the Where keeps. For example, rows 5 and 7
                // with list [5] pair as (5,5) and (7,0), so only 7 is flagged. A row whose
                // TicketId is 0 also ends up with x == 0, so it is flagged even when 0 is in the
                // list. Duplicate ids in the list only repeat matched rows, which the filter
                // drops.
                var orphanEntities = dataInDb
                    .GroupJoin(cwExistingTicketIds,
                        db => db.TicketId,
                        tmp => tmp,
                        (db, tmp) => new
                        {
                            db,
                            tmp
                        })
                    .SelectMany(a => a.tmp.DefaultIfEmpty(), (a, x) => new
                    {
                        a,
                        x
                    })
                    .Where(a => a.x == 0)
                    .Select(a => a.a.db)
                    .ToList();

                // Written as a warning every time, even when the list of ids is empty.
                _taskManager.WriteWarning($"Set orphan ticketIds in db: {string.Join(",", orphanEntities.Select(x => x.TicketId))}");

                foreach (var connectWiseOversizedMailbox in orphanEntities)
                {
                    connectWiseOversizedMailbox.IsOrphan = true;
                }

                await dbContext.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Returns the non-orphan oversized mailbox rows loaded by a context that is disposed when the
    /// method returns.
    /// </summary>
    public async Task<List<ConnectWiseOversizedMailboxEntity>> GetOversizedMailboxeTickets()
    {
        using (_taskManager.StartTask("CONNECT_WISE", "GET_CONNECT_WISE_OVERSIZED_MAILBOXES"))
        {
            try
            {
                await using var dbContext = _dbContextFactory.Create();
                var dbTickets = dbContext.ConnectWiseOversizedMailbox
                    .Where(x => x.IsOrphan == false)
                    .ToList();

                return dbTickets;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Maps the DTO to an entity, inserts it and returns its Id. The Id is read only after
    /// SaveChangesAsync, when EF Core has written any database-generated key back to the entity.
    /// </summary>
    public async Task<int> AddConnectWiseDomainIncorrectDnsServers(
        ConnectWiseDomainIncorrectDnsServers connectWiseDomainIncorrectDnsServers)
    {
        using (_taskManager.StartTask("CONNECT_WISE", "ADD_DOMAIN_INCORRECT_DNS_SERVERS"))
        {
            _taskManager.WriteParameter("PackageId", connectWiseDomainIncorrectDnsServers.PackageId);
            _taskManager.WriteParameter("DomainId", connectWiseDomainIncorrectDnsServers.DomainId);

            try
            {
                var item = EsMapper.ToConnectWiseDomainIncorrectDnsServersEntity(connectWiseDomainIncorrectDnsServers);
                await using var db = _dbContextFactory.Create();

                await db.AddAsync(item);
                await db.SaveChangesAsync();

                return item.Id;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Overwrites a stored row from the DTO. Update attaches the mapped entity with every property
    /// marked modified, so DTO fields left at their defaults are stored as defaults too. The DTO's
    /// Id picks the row.
    /// </summary>
    public async Task UpdateConnectWiseDomainIncorrectDnsServers(
        ConnectWiseDomainIncorrectDnsServers connectWiseDomainIncorrectDnsServers)
    {
        using (_taskManager.StartTask("CONNECT_WISE", "UPDATE_DOMAIN_INCORRECT_DNS_SERVERS"))
        {
            _taskManager.WriteParameter("PackageId", connectWiseDomainIncorrectDnsServers.PackageId);
            _taskManager.WriteParameter("Id", connectWiseDomainIncorrectDnsServers.Id);
            try
            {
                var item = EsMapper.ToConnectWiseDomainIncorrectDnsServersEntity(connectWiseDomainIncorrectDnsServers);
                await using var db = _dbContextFactory.Create();

                db.Update(item);
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Returns the package's incorrect DNS server records mapped to DTOs. When isTicketClosed is
    /// null, every record of the package is returned. When it is true or false, only records with
    /// that IsTicketClosed value are returned.
    /// </summary>
    public async Task<IEnumerable<ConnectWiseDomainIncorrectDnsServers>> GetConnectWiseDomainsIncorrectDnsServers(
        int packageId,
        bool? isTicketClosed)
    {
        using (_taskManager.StartTask("CONNECT_WISE", "GET_DOMAINS_INCORRECT_DNS_SERVERS"))
        {
            _taskManager.WriteParameter("PackageId", packageId);
            // A null filter is logged as an empty string. A set value is logged as "True" or
            // "False" using the invariant culture.
            _taskManager.WriteParameter("IsTicketClosed", isTicketClosed.HasValue ? isTicketClosed.Value.ToString(CultureInfo.InvariantCulture) : string.Empty);
            try
            {
                await using var db = _dbContextFactory.Create();
                // The null check on isTicketClosed is part of the query, so one query serves both
                // the filtered and the unfiltered case. The mapper runs on each row in the final
                // projection.
                return await db.ConnectWiseDomainIncorrectDnsServers
                    .Where(o =>
                        o.PackageId == packageId &&
                        (isTicketClosed == null ||
                        o.IsTicketClosed == isTicketClosed))
                    .Select(item => EsMapper.ToConnectWiseDomainIncorrectDnsServers(item))
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Same insert flow as AddConnectWiseDomainIncorrectDnsServers, for email security
    /// configuration. It also logs IssueType as a string.
    /// </summary>
    public async Task<int> AddConnectWiseDomainEmailSecurityConfiguration(
        ConnectWiseDomainEmailSecurityConfig connectWiseDomainEmailSecurityConfig)
    {
        using (_taskManager.StartTask("CONNECT_WISE", "ADD_DOMAIN_EMAIL_SECURITY_CONFIGURATION"))
        {
            _taskManager.WriteParameter("PackageId", connectWiseDomainEmailSecurityConfig.PackageId);
            _taskManager.WriteParameter("DomainId", connectWiseDomainEmailSecurityConfig.DomainId);
            _taskManager.WriteParameter("Type", connectWiseDomainEmailSecurityConfig.IssueType.ToString());

            try
            {
                var item = EsMapper.ToConnectWiseDomainEmailSecurityConfigurationEntity(connectWiseDomainEmailSecurityConfig);
                await using var db = _dbContextFactory.Create();

                await db.AddAsync(item);
                await db.SaveChangesAsync();

                return item.Id;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Same full-row overwrite as UpdateConnectWiseDomainIncorrectDnsServers, applied to the email
    /// security configuration table.
    /// </summary>
    public async Task UpdateConnectWiseDomainEmailSecurityConfig(
        ConnectWiseDomainEmailSecurityConfig connectWiseDomainEmailSecurityConfig)
    {
        using (_taskManager.StartTask("CONNECT_WISE", "UPDATE_DOMAIN_EMAIL_SECURITY_CONFIGURATION"))
        {
            _taskManager.WriteParameter("PackageId", connectWiseDomainEmailSecurityConfig.PackageId);
            _taskManager.WriteParameter("Id", connectWiseDomainEmailSecurityConfig.Id);
            try
            {
                var item = EsMapper.ToConnectWiseDomainEmailSecurityConfigurationEntity(connectWiseDomainEmailSecurityConfig);
                await using var db = _dbContextFactory.Create();

                db.Update(item);
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Same package and optional IsTicketClosed filter as GetConnectWiseDomainsIncorrectDnsServers,
    /// reading email security configuration rows.
    /// </summary>
    public async Task<IEnumerable<ConnectWiseDomainEmailSecurityConfig>> GetConnectWiseDomainsEmailSecurityConfig(
        int packageId,
        bool? isTicketClosed)
    {
        using (_taskManager.StartTask("CONNECT_WISE", "GET_DOMAINS_EMAIL_SECURITY_CONFIGURATION"))
        {
            _taskManager.WriteParameter("PackageId", packageId);
            _taskManager.WriteParameter("IsTicketClosed", isTicketClosed.HasValue ? isTicketClosed.Value.ToString(CultureInfo.InvariantCulture) : string.Empty);
            try
            {
                await using var db = _dbContextFactory.Create();
                return await db.ConnectWiseDomainEmailSecurityConfiguration
                    .Where(o =>
                        o.PackageId == packageId &&
                        (isTicketClosed == null ||
                        o.IsTicketClosed == isTicketClosed))
                    .Select(item => EsMapper.ToConnectWiseDomainEmailSecurityConfig(item))
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Inserts a missing-domain-records entry and returns its Id after saving. Type is logged with
    /// PackageId and DomainId.
    /// </summary>
    public async Task<int> AddConnectWiseDomainRecordsDoesNotExist(ConnectWiseDomainRecordsDoesNotExist connectWiseDomainRecordsDoesNotExist)
    {
        using (_taskManager.StartTask("CONNECT_WISE", "ADD_DOMAIN_RECORDS_DOES_NOT_EXIST"))
        {
            _taskManager.WriteParameter("PackageId", connectWiseDomainRecordsDoesNotExist.PackageId);
            _taskManager.WriteParameter("Type", connectWiseDomainRecordsDoesNotExist.Type);
            _taskManager.WriteParameter("DomainId", connectWiseDomainRecordsDoesNotExist.DomainId);

            try
            {
                var item = EsMapper.ToConnectWiseDomainRecordsDoesNotExistEntity(connectWiseDomainRecordsDoesNotExist);
                await using var db = _dbContextFactory.Create();

                await db.AddAsync(item);
                await db.SaveChangesAsync();

                return item.Id;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Overwrites every column of the stored missing-domain-records row identified by the DTO's Id
    /// with the mapped DTO values.
    /// </summary>
    public async Task UpdateConnectWiseDomainRecordsDoesNotExist(ConnectWiseDomainRecordsDoesNotExist connectWiseDomainRecordsDoesNotExist)
    {
        using (_taskManager.StartTask("CONNECT_WISE", "UPDATE_DOMAIN_RECORDS_DOES_NOT_EXIST"))
        {
            _taskManager.WriteParameter("PackageId", connectWiseDomainRecordsDoesNotExist.PackageId);
            _taskManager.WriteParameter("Id", connectWiseDomainRecordsDoesNotExist.Id);
            try
            {
                var item = EsMapper.ToConnectWiseDomainRecordsDoesNotExistEntity(connectWiseDomainRecordsDoesNotExist);
                await using var db = _dbContextFactory.Create();

                db.Update(item);
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }
}
