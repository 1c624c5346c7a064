/*
 * Stores and edits per-user ticket board routing rules. Every method opens its own database
 * context and disposes it on return. Every query filters on the user id, so one user's calls never
 * touch another user's rules. Source board ids are stored as one comma-separated string, joined on
 * write and split back into integers on read.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.TicketBoardRouting;
using TalleRex.EnterpriseServer.Code.Data;

namespace TalleRex.EnterpriseServer.Code.TicketBoardRouting;

public class ConnectwiseTicketBoardRoutingController : IConnectwiseTicketBoardRoutingController
{
    private readonly IDbContextFactory _dbContextFactory;

    public ConnectwiseTicketBoardRoutingController(IDbContextFactory dbContextFactory)
    {
        _dbContextFactory = dbContextFactory;
    }

    public async Task<TicketBoardRoutingPolicy> GetBoardRoutingSettings(int userId)
    {
        using var dbContext = _dbContextFactory.Create();

        // AsNoTracking fits here because the rows are only read and mapped.
        var results = await dbContext.TicketBoardRouting
            .AsNoTracking()
            .Where(x => x.UserID == userId)
            .ToListAsync();

        var routingRules = results.Select(r => new RoutingRule
        {
            Id = r.Id,
            Request = r.Request,
            DestinationBoardId = r.DestinationBoardId,
            CompanyIdentifier = r.CompanyIdentifier,
            Validation = r.Validation,
            SourceBoardIds = r.SourceBoardIds.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray(),
            SendToSocProcessor = r.SendToSocProcessor
        }).ToList();

        return new TicketBoardRoutingPolicy
        {
            RoutingRules = routingRules
        };
    }

    public async Task AddRule(int userId, RoutingRule rule)
    {
        using var dbContext = _dbContextFactory.Create();

        var entity = new Data.Entity.Entities.TicketBoardRoutingEntity
        {
            UserID = userId,
            Request = rule.Request,
            CompanyIdentifier = rule.CompanyIdentifier,
            DestinationBoardId = rule.DestinationBoardId,
            Validation = rule.Validation,
            SourceBoardIds = string.Join(",", rule.SourceBoardIds ?? Array.Empty<int>()),
            SendToSocProcessor = rule.SendToSocProcessor
        };

        await dbContext.TicketBoardRouting.AddAsync(entity);
        await dbContext.SaveChangesAsync();
    }

    public async Task UpdateRule(int userId, RoutingRule rule)
    {
        using var dbContext = _dbContextFactory.Create();

        // The entity is tracked, so the property assignments below are written by SaveChangesAsync
        // without an explicit Update call.
        var entity = await dbContext.TicketBoardRouting
            .FirstOrDefaultAsync(x => x.UserID == userId && x.Id == rule.Id);

        // A rule id that exists for another user counts as not found here.
        if (entity == null)
            throw new InvalidOperationException($"Rule with ID {rule.Id} not found for user {userId}");

        entity.Request = rule.Request;
        entity.CompanyIdentifier = rule.CompanyIdentifier;
        entity.DestinationBoardId = rule.DestinationBoardId;
        entity.Validation = rule.Validation;
        entity.SourceBoardIds = string.Join(",", rule.SourceBoardIds ?? Array.Empty<int>());
        entity.SendToSocProcessor = rule.SendToSocProcessor;

        await dbContext.SaveChangesAsync();
    }

    public async Task DeleteRule(int userId, int ruleId)
    {
        using var dbContext = _dbContextFactory.Create();

        var entity = await dbContext.TicketBoardRouting
            .FirstOrDefaultAsync(x => x.UserID == userId && x.Id == ruleId);

        if (entity == null)
            throw new InvalidOperationException($"Rule with ID {ruleId} not found for user {userId}");

        // The row is removed from the database only when SaveChangesAsync runs.
        dbContext.TicketBoardRouting.Remove(entity);
        await dbContext.SaveChangesAsync();
    }
}
