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
    // A request without a source counts as the portal's.
    public Task<Result<int>> AddCreateUserRequestAsync(CreateActiveUserRequestData data)
        => AddCreateUserRequestAsync(data, ActiveUserRequestSource.ActiveUserRequestsPortal);

    // Checks the request with CreateActiveUserRequestValidator (with the organization's required fields) and stores it as a
    // PendingActiveUserRequests row (JSON payload, as ToActiveUserRequest reads it back); a request that
    // GetOrganizationAutomationIntegrationAutoApproveSettings approves automatically is processed at once.
    public async Task<Result<int>> AddCreateUserRequestAsync(CreateActiveUserRequestData data, ActiveUserRequestSource source)
    {
        if (data == null)
            return Result<int>.Failure(new Error(ResultErrorType.BadRequest, nameof(data), "The request is empty."));

        var policy = GetCreateUserAutomationIntegrationRequiredFields(data.OrganizationId);
        var validation = await new CreateActiveUserRequestValidator(policy, this).ValidateAsync(data);
        if (!validation.IsValid)
            return Result<int>.Failure(validation.Errors
                .Select(e => new Error(ResultErrorType.ValidationError, e.PropertyName, e.ErrorMessage)).ToArray());

        var userName = data.AccountName + "@" + data.DomainName;
        var row = new PendingActiveUserRequestsEntity
        {
            Type = (int)ActiveUserRequestType.CreateUser,
            OrganizationId = data.OrganizationId,
            Username = userName,
            Email = userName,
            Source = (int)source,
            Payload = JsonConvert.SerializeObject(data),
            SubmittedByUserId = _securityContext.User.UserId,
            CreatedDate = DateTimeOffset.UtcNow,
            Status = (int)ActiveUserRequestStatus.Pending,
            ActivationDate = data.ActivationDate.HasValue ? new DateTimeOffset(DateTime.SpecifyKind(data.ActivationDate.Value, DateTimeKind.Utc)) : null
        };
        using (var db = _dbContextFactory.Value.Create())
        {
            db.PendingActiveUserRequests.Add(row);
            await db.SaveChangesAsync();
        }

        if (GetOrganizationAutomationIntegrationAutoApproveSettings(data.OrganizationId, ActiveUserRequestType.CreateUser))
            await ((IOrganizationController)this).ProcessActiveUserRequest(row.Id, true, null);

        return Result<int>.Success(row.Id);
    }
}
