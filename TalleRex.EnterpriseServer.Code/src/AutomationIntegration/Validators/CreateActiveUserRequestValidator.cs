/*
 * Checks a request to create an active user before it is acted on. Fixed format checks are
 * combined with required-field checks that the policy object switches on, plus existence checks
 * against the organization controller. The constructor registers all rules once. The policy flags
 * and the controller are captured in the rule lambdas, so conditions are evaluated again on each
 * validation. Validating one request can query organizations, domains, locations, organization
 * statistics and service levels.
 */
using FluentValidation;

using TalleRex.EnterpriseServer.Base.AutomationIntegration;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.PendingActiveUserRequests;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.AutomationIntegration;

namespace TalleRex.EnterpriseServer.Code.AutomationIntegration.Validators;

public class CreateActiveUserRequestValidator : AbstractValidator<CreateActiveUserRequestData>
{
    /// <summary>
    /// Each policy member used here is a boolean flag; when a flag is true, the matching request
    /// field becomes mandatory, and when it is false the field is only checked by the unconditional
    /// rules below.
    /// </summary>
    public CreateActiveUserRequestValidator(
        CreateUserAutomationIntegrationRequiredFields policy,
        IOrganizationController organizationController)
    {
        // The Must loads the full organization lookup on every validation and accepts the id only
        // if some entry has the same Id.
        RuleFor(x => x.OrganizationId)
            .GreaterThan(0)
            .Must(orgId => organizationController.GetOrganizationsLookup().Any(x => x.Id == orgId))
            .WithMessage("Organization does not exist.");

        // Accepts alphanumeric runs joined by single '-', '.', '_' or '+' characters, so
        // "john.doe" and "a+b" pass while ".john", "john." and "john..doe" fail.
        RuleFor(x => x.AccountName)
            .NotEmpty()
            .Matches("^([0-9a-zA-Z]+[-._+])*[0-9a-zA-Z]+$");

        // The domain lookup is keyed by the request's OrganizationId and compared by Id against
        // the domain name, so the domain must belong to that organization.
        RuleFor(x => x.DomainName)
            .NotEmpty()
            .Must((model, domainName) => organizationController.GetOrgDomainsLookup(model.OrganizationId).Any(d => d.Id == domainName))
            .WithMessage("Domain is not exist in this organization.");

        When(x => policy.JobTitle, () =>
        {
            RuleFor(x => x.JobTitle)
                .NotEmpty()
                .WithMessage("Job Title is required by policy.");
        });

        When(x => policy.Department, () =>
        {
            RuleFor(x => x.Department)
                .NotEmpty()
                .WithMessage("Department is required by policy.");
        });

        // Zero means no location is chosen, negatives are rejected, and only a positive value is
        // checked against the organization's location lookup below.
        RuleFor(x => x.Location)
            .GreaterThanOrEqualTo(0);
        When(x => x.Location > 0, () =>
        {
            RuleFor(x => x.Location)
                .Must((model, location) => organizationController.GetLocationsLookup(model.OrganizationId).Any(d => d.Id == location))
                .WithMessage("Location is not exist in this organization.");
        });

        // Zero means no service level unless the policy flag demands a positive value. A positive
        // value must be one of the support service levels whose quota passes
        // CheckServiceLevelQuota for this organization.
        RuleFor(x => x.ServiceLevel)
            .GreaterThanOrEqualTo(0);
        When(x => policy.ServiceLevel, () =>
        {
            RuleFor(x => x.ServiceLevel)
                .GreaterThan(0)
                .WithMessage("Service Level is required.");
        });
        When(x => x.ServiceLevel > 0, () =>
        {
            RuleFor(x => x.ServiceLevel)
                .Must((model, serviceLevel) =>
                {
                    // Statistics are fetched inside the Must, so they are queried on each
                    // validation that carries a positive service level.
                    var orgStatistics = organizationController.GetOrganizationStatisticsByOrganization(model.OrganizationId);
                    return organizationController
                        .GetSupportServiceLevels()
                        .Where(s => CheckServiceLevelQuota(s, orgStatistics.ServiceLevels))
                        .ToArray()
                        .Any(s => s.LevelId == serviceLevel);
                }).WithMessage("Service Level is not exist in this organization.");
        });

        When(x => policy.FirstName, () =>
        {
            RuleFor(x => x.FirstName)
                .NotEmpty()
                .WithMessage("First Name is required by policy.");
        });

        When(x => policy.LastName, () =>
        {
            RuleFor(x => x.LastName)
                .NotEmpty()
                .WithMessage("Last Name is required by policy.");
        });

        When(x => policy.Initials, () =>
        {
            RuleFor(model => model.Initials)
                .NotEmpty()
                .WithMessage("Initials is required by policy.");
        });

        // The length limit applies even when the policy does not require Initials, so "ABCDEFG" (7
        // characters) fails in every case.
        RuleFor(model => model.Initials)
            .MaximumLength(6);

        // The regex rejects a value that is exactly CON, PRN, AUX, NUL, COM1-9 or LPT1-9
        // (case-sensitive). It also rejects any of the characters < > : ! $ # % " / \ | ? * and
        // control characters, and a value ending in whitespace or a period.
        RuleFor(x => x.DisplayName)
            .NotEmpty()
            .Matches("^(?!^(CON|PRN|AUX|NUL|COM[1-9]|LPT[1-9])$)[^<>:!$#%\"\"/\\\\|?*\\x00-\\x1F]+(?<![\\s.])$");

        // An alternate address is needed either to send the password request email or because the
        // policy requires it. Either reason enables the same two checks.
        When(x => x.IsSendPasswordRequestEmail || policy.AlternateEmail, () =>
        {
            RuleFor(model => model.AlternateEmail)
                .NotEmpty()
                .EmailAddress(FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible);
        });

        When(x => policy.ExternalEmail, () =>
        {
            RuleFor(model => model.ExternalEmail)
                .NotEmpty()
                .EmailAddress(FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible)
                .WithMessage("External Email is required by policy.");
        });

        When(x => x.IsSendPasswordRequestMobile, () =>
        {
            RuleFor(model => model.SendPasswordRequestMobile)
                .NotEmpty();
        });

        // MobilePhone can also be required by the policy rule further down, so an SMS request with
        // an empty phone under that policy reports two failures.
        When(x => x.TwoFactorProvider == TwoFactorProvider.Sms, () =>
        {
            RuleFor(model => model.MobilePhone)
                .NotEmpty()
                .WithMessage("Mfa Mobile Phone is Required.");
        });

        When(x => policy.DisclaimerId, () =>
        {
            RuleFor(x => x.DisclaimerId)
                .GreaterThan(0)
                .WithMessage("DisclaimerId is required by policy.");
        });

        When(x => policy.EmailSignatureId, () =>
        {
            RuleFor(x => x.EmailSignatureId)
                .GreaterThan(0)
                .WithMessage("EmailSignatureId is required by policy.");
        });

        When(x => policy.ReplySignatureId, () =>
        {
            RuleFor(x => x.ReplySignatureId)
                .GreaterThan(0)
                .WithMessage("ReplySignatureId is required by policy.");
        });

        When(x => policy.DeviceProfileOverride, () =>
        {
            RuleFor(x => x.DeviceProfileOverride)
                .GreaterThan(0)
                .WithMessage("DeviceProfileOverride is required by policy.");
        });

        When(x => policy.Address, () =>
        {
            RuleFor(model => model.Address)
                .NotEmpty()
                .WithMessage("Address is required by policy.");
        });

        When(x => policy.City, () =>
        {
            RuleFor(model => model.City)
                .NotEmpty()
                .WithMessage("City is required by policy.");
        });

        When(x => policy.State, () =>
        {
            RuleFor(model => model.State)
                .NotEmpty()
                .WithMessage("State is required by policy.");
        });

        When(x => policy.Zip, () =>
        {
            RuleFor(model => model.Zip)
                .NotEmpty()
                .WithMessage("Zip is required by policy.");
        });

        When(x => policy.Country, () =>
        {
            RuleFor(model => model.CountryId)
                .GreaterThan(0)
                .WithMessage("Country is required by policy.");
        });

        When(x => policy.BusinessPhone, () =>
        {
            RuleFor(model => model.BusinessPhone)
                .NotEmpty()
                .WithMessage("Business Phone is required by policy.");
        });

        When(x => policy.Extension1, () =>
        {
            RuleFor(model => model.Extension1)
                .NotEmpty()
                .WithMessage("Extension1 is required by policy.");
        });

        When(x => policy.DirectPhone, () =>
        {
            RuleFor(model => model.DirectPhone)
                .NotEmpty()
                .WithMessage("DirectPhone is required by policy.");
        });

        When(x => policy.Extension2, () =>
        {
            RuleFor(model => model.Extension2)
                .NotEmpty()
                .WithMessage("Extension2 is required by policy.");
        });

        When(x => policy.MobilePhone, () =>
        {
            RuleFor(model => model.MobilePhone)
                .NotEmpty()
                .WithMessage("MobilePhone is required by policy.");
        });

        When(x => policy.FaxPhone, () =>
        {
            RuleFor(model => model.FaxPhone)
                .NotEmpty()
                .WithMessage("FaxPhone is required by policy.");
        });

        When(x => policy.ManagerAccountId, () =>
        {
            RuleFor(x => x.ManagerAccountId)
                .GreaterThan(0)
                .WithMessage("ManagerAccountId is required by policy.");
        });

        When(x => policy.BirthDate, () =>
        {
            RuleFor(model => model.BirthDate)
                .NotEmpty()
                .WithMessage("BirthDate is required by policy.");
        });

        When(x => policy.HireDate, () =>
        {
            RuleFor(model => model.HireDate)
                .NotEmpty()
                .WithMessage("HireDate is required by policy.");
        });

        When(x => policy.HomePhone, () =>
        {
            RuleFor(model => model.HomePhone)
                .NotEmpty()
                .WithMessage("HomePhone is required by policy.");
        });

        When(x => policy.Pager, () =>
        {
            RuleFor(model => model.Pager)
                .NotEmpty()
                .WithMessage("Pager is required by policy.");
        });

        When(x => policy.WebPage, () =>
        {
            RuleFor(model => model.WebPage)
                .NotEmpty()
                .WithMessage("WebPage is required by policy.");
        });

        // The date is converted to UTC before comparing, so a DateTime with Unspecified kind is
        // treated as local time. A null date skips this rule and is only rejected by the policy
        // rule below.
        RuleFor(model => model.ActivationDate)
            .Must(d => d!.Value.ToUniversalTime() > DateTime.UtcNow)
            .When(x => x.ActivationDate != null)
            .WithMessage("Activation Date must be a future date.");

        // This rule only demands presence; whether the date is in the future is handled by the
        // rule above.
        When(x => policy.ActivationDate, () =>
        {
            RuleFor(model => model.ActivationDate)
                .NotNull()
                .WithMessage("Activation Date is required by policy.");
        });
    }

    /// <summary>
    /// Decides whether a service level is offered to the organization based on its quota. A missing
    /// quota or an allocation of 0 excludes the level, and an allocation of -1 means unlimited.
    /// Otherwise the level is kept while allocated exceeds used, e.g. allocated 5 and used 4 passes
    /// but used 5 fails. Passing withExhausted true keeps exhausted levels; the validator uses the
    /// default false.
    /// </summary>
    private static bool CheckServiceLevelQuota(ServiceLevel serviceLevel, List<QuotaValueInfo> quotas, bool withExhausted = false)
    {
        // The quota name "ServiceLevel.Gold" becomes "Gold" and matches a level named "Gold". The
        // first matching quota wins if several match.
        var quota = quotas.FirstOrDefault(q => q.QuotaName.Replace("ServiceLevel.", "") == serviceLevel.LevelName);
        if (quota is null || quota.QuotaAllocatedValue == 0)
        {
            return false;
        }

        if (quota.QuotaAllocatedValue == -1)
        {
            return true;
        }

        return withExhausted || quota.QuotaAllocatedValue > quota.QuotaUsedValue;
    }
}
