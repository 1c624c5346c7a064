/*
 * Lets a SIGTERM signal start the host's normal shutdown: WaitForStartAsync registers a handler
 * that asks the application lifetime to stop, and Dispose removes that registration. Stopping
 * itself needs no work from this class.
 */
using System.Runtime.InteropServices;
using Microsoft.Extensions.Hosting;

namespace TalleRex.EnterpriseServer.Hosting;

/// <summary>
/// IIS in-process lifetime helper that listens for SIGTERM from IIS to shutdown the application gracefully
/// </summary>
public sealed class IisInProcessHostLifetime : IHostLifetime, IDisposable
{
    private readonly IHostApplicationLifetime _applicationLifetime;
    private PosixSignalRegistration? _sigTermRegistration;

    public IisInProcessHostLifetime(IHostApplicationLifetime applicationLifetime)
    {
        _applicationLifetime = applicationLifetime;
    }

    /// <summary>
    /// Nothing to do here; the SIGTERM handler is the only trigger, and it is released in Dispose.
    /// </summary>
    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    public Task WaitForStartAsync(CancellationToken cancellationToken)
    {
        _sigTermRegistration = PosixSignalRegistration.Create(PosixSignal.SIGTERM, _ =>
        {
            _applicationLifetime.StopApplication();
        });

        return Task.CompletedTask;
    }

    public void Dispose()
    {
        _sigTermRegistration?.Dispose();
    }
}
