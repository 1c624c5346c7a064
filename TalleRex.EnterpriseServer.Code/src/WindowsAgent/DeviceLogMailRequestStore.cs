using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.Exceptions;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

/// <summary>
///     Stores the requests to mail a device's current logs (<see cref="DeviceLogMailRequestsEntity" />).
/// </summary>
public class DeviceLogMailRequestStore
{
    /// <summary>
    ///     A request can't wait forever for its device.
    /// </summary>
    public static readonly TimeSpan Lifetime = TimeSpan.FromHours(24);

    /// <summary>
    ///     What an archive may weigh.
    /// </summary>
    public const int MaxAttachmentBytes = 25 * 1024 * 1024;

    /// <summary>
    /// Longest address accepted after trimming.
    /// </summary>
    private const int MaxEmailLength = 320;

    private readonly IDbContextFactory _dbContextFactory;

    public DeviceLogMailRequestStore(IDbContextFactory dbContextFactory)
    {
        _dbContextFactory = dbContextFactory;
    }

    /// <summary>
    ///     Asks the client of this device to mail its logs; a request already used or expired is dropped.
    /// </summary>
    public Guid Open(int deviceId, int requestedByUserId, string email, DateTime nowUtc)
    {
        // Empty or whitespace-only addresses are refused before any database work.
        if (string.IsNullOrWhiteSpace(email))
        {
            throw new BasePanelException("There is no address to send the logs to: enter one, or set an email address on your account.");
        }

        // The limit applies to the trimmed address, so surrounding spaces never count against it.
        email = email.Trim();
        if (email.Length>MaxEmailLength)
        {
            throw new BasePanelException($"The address to send the logs to is longer than {MaxEmailLength} characters.");
        }

        using EnterpriseServerContext context = _dbContextFactory.Create();
        // Only this device's used or expired requests are dropped; requests still open stay, so
        // several may be open at once.
        context.DeviceLogMailRequests.RemoveRange(context.DeviceLogMailRequests.Where(r => r.DeviceId==deviceId && (r.UsedAtUtc!=null || r.ExpiresAtUtc<=nowUtc)));

        // The request expires a Lifetime after nowUtc, e.g. opened at 10:00 it expires at 10:00
        // the next day.
        DeviceLogMailRequestsEntity request = new()
        {
            RequestGuid = Guid.NewGuid(),
            DeviceId = deviceId,
            RequestedByUserId = requestedByUserId,
            Email = email,
            RequestedAtUtc = nowUtc,
            ExpiresAtUtc = nowUtc+Lifetime
        };
        context.DeviceLogMailRequests.Add(request);
        // The removal and the new request are saved in one call.
        context.SaveChanges();
        return request.RequestGuid;
    }

    /// <summary>
    ///     The most recent request of this device still open, optionally only the one with this Guid.
    /// </summary>
    public DeviceLogMailRequestsEntity? FindOpen(int deviceId, Guid? requestGuid, DateTime nowUtc)
    {
        using EnterpriseServerContext context = _dbContextFactory.Create();
        // Newest request first; when two share RequestedAtUtc the higher Id wins. A request
        // expiring exactly at nowUtc no longer counts as open.
        return context.DeviceLogMailRequests
                     .Where(r => r.DeviceId==deviceId && r.UsedAtUtc==null && r.ExpiresAtUtc>nowUtc)
                     .Where(r => requestGuid==null || r.RequestGuid==requestGuid)
                     .OrderByDescending(r => r.RequestedAtUtc)
                     .ThenByDescending(r => r.Id)
                     .FirstOrDefault();
    }

    /// <summary>
    ///     Closes a request once its logs were mailed.
    /// </summary>
    public void MarkUsed(int id, DateTime nowUtc)
    {
        using EnterpriseServerContext context = _dbContextFactory.Create();
        // An unknown id is ignored, so marking a request that is already gone does nothing.
        DeviceLogMailRequestsEntity? request = context.DeviceLogMailRequests.Find(id);
        if (request==null)
        {
            return;
        }

        request.UsedAtUtc = nowUtc;
        context.SaveChanges();
    }

    /// <summary>
    ///     Refuses anything that isn't a zip archive, or one that is too big to mail.
    /// </summary>
    public static void CheckAttachment(byte[] file)
    {
        // A zip archive starts with the local file header signature 50 4B 03 04; null or shorter
        // input fails here too.
        if (file==null||file.Length<4||file[0]!=0x50||file[1]!=0x4B||file[2]!=0x03||file[3]!=0x04)
        {
            throw new BasePanelException("The logs sent by the device are not a zip archive.");
        }

        if (file.Length>MaxAttachmentBytes)
        {
            // Sizes are shown in whole MB, rounded down, e.g. 26,000,000 bytes shows as 24 MB.
            throw new BasePanelException($"The logs sent by the device are {file.Length/1024/1024} MB; at most {MaxAttachmentBytes/1024/1024} MB are mailed.");
        }
    }
}
