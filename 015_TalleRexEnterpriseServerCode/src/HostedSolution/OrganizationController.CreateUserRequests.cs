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
    // Rests on the source overload; no line names the source of the source-less call, so it counts as the portal's.
    public Task<Result<int>> AddCreateUserRequestAsync(CreateActiveUserRequestData data)
        => AddCreateUserRequestAsync(data, ActiveUserRequestSource.ActiveUserRequestsPortal);

    // Rests on CreateActiveUserRequestValidator (with the organization's required fields), the PendingActiveUserRequests
    // row (JSON payload, as ToActiveUserRequest reads it back) and GetOrganizationAutomationIntegrationAutoApproveSettings:
    // an auto-approved request is processed at once.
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
