/*
 * Runs once as a hosted background task: unless configuration switches it off, it waits thirty
 * seconds, then resolves scoped services from a fresh scope. It first replaces the SQL encryption
 * certificate if needed, then checks encryption and converts stored secrets on a thread-pool
 * thread. Each step logs its outcome, and failures after the wait are logged as warnings without
 * stopping the host.
 */
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Code.Data;

namespace TalleRex.EnterpriseServer;

/// <summary>
/// Converts stored secrets to encrypted data types in the background after startup.
/// The conversion runs after a delay so the application can serve requests first.
/// </summary>
internal sealed class SecretsAtRestStartupService : BackgroundService
{
    private readonly IServiceScopeFactory scopeFactory;
    private readonly IConfiguration configuration;
    private readonly ILogger<SecretsAtRestStartupService> logger;

    public SecretsAtRestStartupService(
        IServiceScopeFactory scopeFactory,
        IConfiguration configuration,
        ILogger<SecretsAtRestStartupService> logger)
    {
        this.scopeFactory = scopeFactory;
        this.configuration = configuration;
        this.logger = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Only the value "false", trimmed and in any case, turns the conversion off; a missing key
        // or any other text such as "0" leaves it on.
        string? switchOff = this.configuration["SecretsAtRest:ConvertOnStartup"]?.Trim();
        if (string.Equals(switchOff, "false", StringComparison.OrdinalIgnoreCase))
        {
            this.logger.LogInformation(
                "Secrets at rest: switched off (SecretsAtRest:ConvertOnStartup = false).");

            return;
        }

        // If the host stops during the wait, Task.Delay throws an OperationCanceledException, and
        // this call sits outside the try below.
        await Task.Delay(TimeSpan.FromSeconds(30), stoppingToken);

        if (stoppingToken.IsCancellationRequested)
        {
            return;
        }

        try
        {
            using IServiceScope scope = this.scopeFactory.CreateScope();

            // Runs before the check and conversion, and catches its own exceptions, so a failed
            // replacement never blocks the conversion.
            this.ReplaceEncryptionCertificate(scope.ServiceProvider.GetRequiredService<SecurityDataProvider>());

            SecretsAtRestConverter converter = scope.ServiceProvider.GetRequiredService<SecretsAtRestConverter>();
            string? problem = converter.CheckEncryption();

            if (problem != null)
            {
                // A reported problem is only logged; the conversion below still runs.
                this.logger.LogError("SQL encryption is enabled but not working: {Problem}", problem);
            }

            // The token only keeps Task.Run from starting if stopping is already requested;
            // Convert itself receives no token.
            SecretsConversionResult result = await Task.Run(converter.Convert, stoppingToken);

            // Warns when anything failed or changed; logs at information level only when nothing
            // failed and nothing changed.
            if (result.Failed > 0 || result.ChangedAnything)
            {
                this.logger.LogWarning("Secrets at rest: {Result}", result);
            }
            else
            {
                this.logger.LogInformation("Secrets at rest: nothing left to convert. {Result}", result);
            }
        }
        catch (Exception exception)
        {
            this.logger.LogWarning(exception,
                "Encrypting stored secrets failed on startup. This is non-fatal: the secrets " +
                "stay readable and the conversion runs again on the next start.");
        }
    }

    /// <summary>
    /// Replaces the encryption certificate when its subject is the DMK recovery password.
    /// Failures are logged and the replacement is tried again at the next start.
    /// </summary>
    private void ReplaceEncryptionCertificate(SecurityDataProvider security)
    {
        try
        {
            // When no replacement is needed, nothing is logged.
            if (!security.EncryptionCertificateNeedsReplacing())
            {
                return;
            }

            (int outcome, string message) = security.ReplaceEncryptionCertificate();

            // Only outcomes 1 and 2 are logged; any other value passes silently.
            if (outcome == 1)
            {
                this.logger.LogWarning(
                    "SQL encryption certificate replaced: its subject was the recovery password of the " +
                    "database master key and is now a fixed text (the encrypted data is unchanged). Earlier " +
                    "backups and copies of the database still carry the old subject: change the recovery " +
                    "password in Settings > System settings > Backup key, back up the master key again, " +
                    "and treat the old backups as exposed.");
            }
            else if (outcome == 2)
            {
                this.logger.LogWarning(
                    "SQL encryption certificate not replaced, nothing was changed: {Message} It is tried again at the next start.",
                    message);
            }
        }
        catch (Exception exception)
        {
            this.logger.LogWarning(exception,
                "SQL encryption certificate not replaced. It is tried again at the next start.");
        }
    }
}
