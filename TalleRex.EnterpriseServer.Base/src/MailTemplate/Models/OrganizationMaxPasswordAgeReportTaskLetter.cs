namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

/// <summary>
/// Password policy settings, all given as display strings ready to print.
/// </summary>
public class OrganizationMaxPasswordAgeReportTaskLetter : StatementModel
{
    /// <summary>
    /// Gets or sets the minimumlength.
    /// </summary>
    /// <value>The minimumlength.</value>
    public string Minimumlength { get; set; }

    /// <summary>
    /// Gets or sets the maximumlength.
    /// </summary>
    /// <value>The maximumlength.</value>
    public string Maximumlength { get; set; }

    /// <summary>
    /// Gets or sets the enforce password history.
    /// </summary>
    /// <value>The enforce password history.</value>
    public string EnforcePasswordHistory { get; set; }

    /// <summary>
    /// Gets or sets the notification days.
    /// </summary>
    /// <value>The notification days.</value>
    public string NotificationDays { get; set; }

    /// <summary>
    /// Gets or sets the maximum password age.
    /// </summary>
    /// <value>The maximum password age.</value>
    public string MaxPasswordAge { get; set; }

    /// <summary>
    /// Gets or sets the minimum password age.
    /// </summary>
    /// <value>The minimum password age.</value>
    public string MinPasswordAge { get; set; }

    /// <summary>
    /// Gets or sets the send password change notification.
    /// </summary>
    /// <value>The send password change notification.</value>
    public string SendPasswordChangeNotification { get; set; }

    /// <summary>
    /// Gets or sets the enable lockout settings.
    /// </summary>
    /// <value>The enable lockout settings.</value>
    public string EnableLockoutSettings { get; set; }

    /// <summary>
    /// Gets or sets the account lockout duration.
    /// </summary>
    /// <value>The account lockout duration.</value>
    public string AccountLockoutDuration { get; set; }

    /// <summary>
    /// Gets or sets the account lockout threshold.
    /// </summary>
    /// <value>The account lockout threshold.</value>
    public string AccountLockoutThreshold { get; set; }

    /// <summary>
    /// Gets or sets the reset account lockout counter after.
    /// </summary>
    /// <value>The reset account lockout counter after.</value>
    public string ResetAccountLockoutCounterAfter { get; set; }

    /// <summary>
    /// Gets or sets the enable password complexity.
    /// </summary>
    /// <value>The enable password complexity.</value>
    public string EnablePasswordComplexity { get; set; }

    /// <summary>
    /// Gets or sets the uppercase letters.
    /// </summary>
    /// <value>The uppercase letters.</value>
    public string UppercaseLetters { get; set; }

    /// <summary>
    /// Gets or sets the numbers.
    /// </summary>
    /// <value>The numbers.</value>
    public string Numbers { get; set; }

    /// <summary>
    /// Gets or sets the non alphanumeric symbols.
    /// </summary>
    /// <value>The non alphanumeric symbols.</value>
    public string NonAlphanumericSymbols { get; set; }
}
