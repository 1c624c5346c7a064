using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.PendingActiveUserRequests;
using TalleRex.EnterpriseServer.Code.AutomationIntegration.Validators;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

public partial class OrganizationController
{
    // As AddCreateUserRequestAsync(data): the source-less call counts as the portal's.
    public Task<Result<int>> AddUpdateUserRequestAsync(UpdateActiveUserRequestData data)
        => AddUpdateUserRequestAsync(data, ActiveUserRequestSource.ActiveUserRequestsPortal);

    // Checks the request with UpdateActiveUserRequestValidator against the stored account (its principal name and primary
    // address name the request), then the same queue/auto-approval as AddCreateUserRequestAsync.
    public async Task<Result<int>> AddUpdateUserRequestAsync(UpdateActiveUserRequestData data, ActiveUserRequestSource source)
    {
        if (data == null)
            return Result<int>.Failure(new Error(ResultErrorType.BadRequest, nameof(data), "The request is empty."));

        var validation = await new UpdateActiveUserRequestValidator(this).ValidateAsync(data);
        if (!validation.IsValid)
            return Result<int>.Failure(validation.Errors
                .Select(e => new Error(ResultErrorType.ValidationError, e.PropertyName, e.ErrorMessage)).ToArray());

        var account = GetAccount(data.OrganizationId, data.AccountId);
        if (account == null)
            return Result<int>.Failure(new Error(ResultErrorType.NotFound, nameof(data.AccountId), "Account not found."));

        var row = new PendingActiveUserRequestsEntity
        {
            Type = (int)ActiveUserRequestType.UpdateUser,
            OrganizationId = data.OrganizationId,
            Username = account.UserPrincipalName,
            Email = account.PrimaryEmailAddress,
            Source = (int)source,
            Payload = JsonConvert.SerializeObject(data),
            SubmittedByUserId = _securityContext.User.UserId,
            CreatedDate = DateTimeOffset.UtcNow,
            Status = (int)ActiveUserRequestStatus.Pending,
            ActivationDate = data.ActivationDate.HasValue ? new DateTimeOffset(DateTime.SpecifyKind(data.ActivationDate.Value, DateTimeKind.Utc)) : null,
            ScheduledDisableDate = data.ScheduledDisableDate.HasValue ? new DateTimeOffset(DateTime.SpecifyKind(data.ScheduledDisableDate.Value, DateTimeKind.Utc)) : null
        };
        using (var db = _dbContextFactory.Value.Create())
        {
            db.PendingActiveUserRequests.Add(row);
            await db.SaveChangesAsync();
        }

        if (GetOrganizationAutomationIntegrationAutoApproveSettings(data.OrganizationId, ActiveUserRequestType.UpdateUser))
            await ((IOrganizationController)this).ProcessActiveUserRequest(row.Id, true, null);

        return Result<int>.Success(row.Id);
    }
}
