/*
 * Validates an active-user update request with FluentValidation: both ids must be positive,
 * optional text fields are checked only when non-blank, and the service level and dates are
 * checked only under conditions. The organization controller is asked about the request's
 * organization each time a request is validated.
 */
using System;
using FluentValidation;
using TalleRex.EnterpriseServer.Base.PendingActiveUserRequests;
using TalleRex.EnterpriseServer.Code.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.AutomationIntegration.Validators;

public class UpdateActiveUserRequestValidator : AbstractValidator<UpdateActiveUserRequestData>
{
    public UpdateActiveUserRequestValidator(IOrganizationController organizationController)
    {
        RuleFor(x => x.OrganizationId).GreaterThan(0);
        RuleFor(x => x.AccountId).GreaterThan(0);

        // Rejects a name that is exactly a reserved device name such as CON or COM1, any listed
        // punctuation, quote or control character, or a trailing whitespace or period.
        When(
            x => !string.IsNullOrWhiteSpace(x.DisplayName),
            () => RuleFor(x => x.DisplayName)
                .Matches(@"^(?!^(CON|PRN|AUX|NUL|COM[1-9]|LPT[1-9])$)[^<>:!$#%""""/\\|?*\x00-\x1F]+(?<![\s.])$"));

        RuleFor(x => x.Initials)
            .MaximumLength(6);

        When(
            x => !string.IsNullOrWhiteSpace(x.ExternalEmail),
            () => RuleFor(x => x.ExternalEmail).EmailAddress(FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible));

        // Zero passes here and on the next rule, while -1 fails.
        RuleFor(x => x.DeviceProfileOverride).GreaterThanOrEqualTo(0);
        RuleFor(x => x.ManagerAccountId).GreaterThanOrEqualTo(0);

        When(
            x => organizationController.CheckIsServiceLevelRequired(x.OrganizationId),
            () => RuleFor(x => x.LevelId).NotEqual(0).WithMessage("Service Level is required."));

        // The value is converted to UTC before the strict comparison, so a time equal to now
        // fails; nothing is checked unless ShouldSerializeActivationDate returns true and a value
        // is present.
        When(
            x => x.ShouldSerializeActivationDate() == true && x.ActivationDate.HasValue,
            () => RuleFor(x => x.ActivationDate)
                .Must(d => d!.Value.ToUniversalTime() > DateTime.UtcNow)
                .WithMessage("Activation Date must be a future date."));

        When(
            x => x.ShouldSerializeScheduledDisableDate() == true && x.ScheduledDisableDate.HasValue,
            () => RuleFor(x => x.ScheduledDisableDate)
                .Must(d => d!.Value.ToUniversalTime() > DateTime.UtcNow)
                .WithMessage("Scheduled Disable Date must be a future date."));
    }
}
