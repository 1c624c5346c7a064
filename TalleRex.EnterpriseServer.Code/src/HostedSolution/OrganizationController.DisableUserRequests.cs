using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Base.AutomationIntegration;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.PendingActiveUserRequests;
using TalleRex.EnterpriseServer.Base.RegionalData;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

public partial class OrganizationController
{
    // As AddCreateUserRequestAsync(data): the source-less call counts as the portal's.
    public Task<Result<int>> AddDisableUserRequestAsync(DisableActiveUserRequestData data)
        => AddDisableUserRequestAsync(data, ActiveUserRequestSource.ActiveUserRequestsPortal);

    // As AddUpdateUserRequestAsync: the stored account's principal name and primary address name the request, which
    // ProcessActiveUserRequest disables on approval; queued, or approved at once by the owner's auto-approval.
    public async Task<Result<int>> AddDisableUserRequestAsync(DisableActiveUserRequestData data, ActiveUserRequestSource source)
    {
        if (data == null)
            return Result<int>.Failure(new Error(ResultErrorType.BadRequest, nameof(data), "The request is empty."));

        var account = GetAccount(data.OrganizationId, data.AccountId);
        if (account == null)
            return Result<int>.Failure(new Error(ResultErrorType.NotFound, nameof(data.AccountId), "Account not found."));

        var row = new PendingActiveUserRequestsEntity
        {
            Type = (int)ActiveUserRequestType.DisableUser,
            OrganizationId = data.OrganizationId,
            Username = account.UserPrincipalName,
            Email = account.PrimaryEmailAddress,
            Source = (int)source,
            Payload = JsonConvert.SerializeObject(data),
            SubmittedByUserId = _securityContext.User.UserId,
            CreatedDate = DateTimeOffset.UtcNow,
            Status = (int)ActiveUserRequestStatus.Pending
        };
        using (var db = _dbContextFactory.Value.Create())
        {
            db.PendingActiveUserRequests.Add(row);
            await db.SaveChangesAsync();
        }

        if (GetOrganizationAutomationIntegrationAutoApproveSettings(data.OrganizationId, ActiveUserRequestType.DisableUser))
            await ((IOrganizationController)this).ProcessActiveUserRequest(row.Id, true, null);

        return Result<int>.Success(row.Id);
    }

    /// <summary>The countries (their row ids, which GetStatesLookup takes, and names) as the data provider lists them.</summary>
    public Task<List<LookupItem<int>>> GetCountriesLookup()
        => Task.FromResult(ObjectUtils.CreateListFromDataReader<Country>(_dataProvider.GetAllCountries())
            .Select(c => new LookupItem<int> { Id = c.Id, Name = c.Name })
            .ToList());
}
