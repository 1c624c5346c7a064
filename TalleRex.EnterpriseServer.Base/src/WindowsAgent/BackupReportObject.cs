/*
 * Builds one report entry for a backed-up object on a device and grades it against policy
 * thresholds. The constructor groups restore points by job into BackupReportObjectCopy items.
 * Evaluate must then be called; until then the dates, counts, Result and Category keep their
 * defaults. Evaluate grades every copy first, then derives the object's Result from how many
 * copies succeeded or warned, and sets Category flags from dates and counts.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

public class BackupReportObject
{
	/// <summary>
	/// Only job ids found in restorePoints get a copy; each copy takes the id of the first session
	/// in lastSessions with that job id, or null.
	/// </summary>
	public BackupReportObject(int deviceId, Guid objectId, BackupRestorePoint[] restorePoints, BackupJobSession[] lastSessions, Dictionary<Guid, Guid?> runningJobs, BackupRestorePoint[] runningJobsRestorePoints)
	{
		DeviceId		=	deviceId;
		ObjectId		=	objectId;

		var jobs		=	restorePoints.Select(o => o.JobId).Distinct();
		var copies		=	new List<BackupReportObjectCopy>();

		foreach (var job in jobs)
		{
			// For a running job, the main copy keeps the completed points and holds a second copy
			// built from runningJobsRestorePoints, which it falls back to during Evaluate when its
			// own grade is not success.
			if (runningJobs.ContainsKey(job))
			{
				var runningCopy = new BackupReportObjectCopy(job, runningJobsRestorePoints.Where(o1 => o1.JobId == job).ToArray(), runningJobs[job], null);
				copies.Add(new BackupReportObjectCopy(job, restorePoints.Where(o1 => o1.JobId == job).ToArray(), lastSessions.FirstOrDefault(o1 => o1.JobId == job)?.Id, runningCopy));
			}
			else
			{
				copies.Add(new BackupReportObjectCopy(job, restorePoints.Where(o1 => o1.JobId == job).ToArray(), lastSessions.FirstOrDefault(o1 => o1.JobId == job)?.Id, null));
			}
		}

		Copies			=	copies.ToArray();
	}

	public int DeviceId { get; }

	public Guid ObjectId { get; }

	public DateTime CreationTime { get; private set; }

	public int MinValidCopyCount { get; private set; }

	public int MaxLastSeenDaysCount { get; private set; }

	public int MinRestorePointsCount { get; private set; }

	public int MinRpoDaysAllowed { get; private set; }

	public BackupReportObjectCopy[] Copies { get; }

	public BackupReportObjectResult Result { get; private set; }

	public DateTime? LastBackupSyncDate { get; private set; }

	public DateTime? LastSeenDate { get; private set; }

	public DateTime? LastBackupDate { get; private set; }

	public BackupReportObjectCategory Category { get; private set; }

	public int SuccessCopiesCount { get; private set; }

	public int ErrorCopiesCount { get; private set; }

	public int WarningCopiesCount { get; private set; }

	/// <summary>
	/// Maps Result to the flag member of the same name; Enum.Parse throws if that name is missing.
	/// </summary>
	public BackupReportObjectResultFlag ResultFlag => (BackupReportObjectResultFlag)Enum.Parse(typeof(BackupReportObjectResultFlag), Result.ToString());

	public void Evaluate(DateTime? lastSeenDate, DateTime? lastSyncDate, DateTime creationTime, int minValidCopyCount, int maxLastSeenDaysCount, int minRestorePointsCount, int minRpoDaysAllowed)
	{
		// A null lastSyncDate stays null through the lifted comparison; a later sync date is
		// clamped to creationTime.
		if (lastSyncDate > creationTime)
		{
			lastSyncDate							=	creationTime;
		}

		CreationTime								=	creationTime;
		MinValidCopyCount							=	minValidCopyCount;
		MaxLastSeenDaysCount						=	maxLastSeenDaysCount;
		MinRestorePointsCount						=	minRestorePointsCount;
		MinRpoDaysAllowed							=	minRpoDaysAllowed;
		LastBackupSyncDate							=	lastSyncDate;
		LastSeenDate								=	lastSeenDate;

		foreach (var job in Copies)
		{
			job.Evaluate(creationTime, minRpoDaysAllowed, minRestorePointsCount);
		}

		SuccessCopiesCount							=	Copies.Count(o => o.Result == BackupReportObjectResult.Success);
		ErrorCopiesCount							=	Copies.Count(o => o.Result == BackupReportObjectResult.Error);
		WarningCopiesCount							=	Copies.Count(o => o.Result == BackupReportObjectResult.Warning);

		LastBackupDate								=	Copies.Any(o => o.LastBackupIsOk && o.FullBackupIsOk) ? Copies.Where(o => o.LastBackupIsOk && o.FullBackupIsOk).Max(o => o.LastBackupDate) : null;

		// Example: with minValidCopyCount 2, one success and one warning give Warning; one success
		// and one error give Error.
		if (SuccessCopiesCount >= minValidCopyCount)
		{
			Result									=	BackupReportObjectResult.Success;
		}
		else if (SuccessCopiesCount + WarningCopiesCount >= minValidCopyCount)
		{
			Result									=	BackupReportObjectResult.Warning;
		}
		else
		{
			Result									=	BackupReportObjectResult.Error;
		}

		// A missing date always raises this flag; with maxLastSeenDaysCount 7, a device last seen
		// 8 days before creationTime is flagged.
		if (LastSeenDate == null || creationTime - LastSeenDate.Value  > TimeSpan.FromDays(maxLastSeenDaysCount))
		{
			Category								|=	BackupReportObjectCategory.LastSeenError;
		}

		if (LastBackupDate == null || creationTime - LastBackupDate.Value > TimeSpan.FromDays(minRpoDaysAllowed))
		{
			Category								|=	BackupReportObjectCategory.RpoError;
		}

		if (WarningCopiesCount + SuccessCopiesCount < MinValidCopyCount)
		{
			Category								|=	BackupReportObjectCategory.CopyCountError;
		}

		if (Copies.Any(o => o.Result != BackupReportObjectResult.Error && o.ValidRestorePointsCount < minRestorePointsCount))
		{
			Category								|=	BackupReportObjectCategory.RestorePointError;
		}

		// Flags are OR-ed into the existing Category, which is not reset first; the success value
		// is set only when no flag was raised.
		if (Category == 0)
		{
			Category									=	BackupReportObjectCategory.Sucess;
		}
	}
}
