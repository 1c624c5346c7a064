/*
 * Grades one job's restore points for a single backed-up object. EvaluateInternal picks the newest
 * restore point and the newest one with Type 0, checks consistency, corruption, age and the count
 * of usable points, and sets Result. Evaluate runs it and, when the result is not success and a
 * fallback copy was given, swaps in that copy's job, points and session and grades again.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

public class BackupReportObjectCopy
{
	private BackupReportObjectCopy? _previousCopy;

	public BackupReportObjectCopy(Guid jobId, BackupRestorePoint[] restorePoints, Guid? lastSessionId, BackupReportObjectCopy? previousCopy)
	{
		_previousCopy	=	previousCopy;

		JobId			=	jobId;
		RestorePoints	=	restorePoints;
		LastSessionId	=	lastSessionId;
	}

	public Guid JobId { get; private set; }

	public DateTime CreationTime { get; private set; }

	public int MaxLastSeenDaysCount { get; private set; }

	public int MinRestorePointsCount { get; private set; }

	public BackupRestorePoint[] RestorePoints { get; private set; }

	public int ValidRestorePointsCount { get; private set; }

	public bool LastBackupIsOk { get; private set; }

	public bool FullBackupIsOk { get; private set; }

	public bool RestorePointsCountIsOk { get; private set; }

	public bool LastBackupDateIsOk { get; private set; }

	public DateTime? LastBackupDate { get; private set; }

	public BackupReportObjectResult Result { get; private set; }

	public Guid? LastSessionId { get; set; }

	public void Evaluate(DateTime creationTime, int maxLastSeenDaysCount, int minRestorePointsCount)
	{
		EvaluateInternal(creationTime, maxLastSeenDaysCount, minRestorePointsCount);

		// The fallback is used at most once: clearing the field means a later Evaluate keeps the
		// swapped data and grades it alone, whatever grade it gets.
		if (Result != BackupReportObjectResult.Success && _previousCopy != null)
		{
			JobId			=	_previousCopy.JobId;
			RestorePoints	=	_previousCopy.RestorePoints;
			LastSessionId	=	_previousCopy.LastSessionId;

			_previousCopy	=	null;

			EvaluateInternal(creationTime, maxLastSeenDaysCount, minRestorePointsCount);
		}
	}

	protected void EvaluateInternal(DateTime creationTime, int maxLastSeenDaysCount, int minRestorePointsCount)
	{
		CreationTime				=	creationTime;
		MaxLastSeenDaysCount		=	maxLastSeenDaysCount;
		MinRestorePointsCount		=	minRestorePointsCount;

		BackupRestorePoint rp		=	RestorePoints.OrderByDescending(o => o.CreationTime).FirstOrDefault();
		BackupRestorePoint fullBackup = RestorePoints.OrderByDescending(o => o.CreationTime).FirstOrDefault(o => o.Type == 0);

		LastBackupIsOk				=	rp != null && rp.IsConsistent && !rp.IsCorrupted;
		// Only consistency is checked for this point, not corruption.
		FullBackupIsOk				=	fullBackup != null && fullBackup.IsConsistent;
		LastBackupDate				=	rp?.CreationTime;
		// A null LastBackupDate makes this false through lifted comparison; with 7 days, a newest
		// point 8 days old fails.
		LastBackupDateIsOk			=	LastBackupDate >= creationTime.AddDays(-maxLastSeenDaysCount);
		ValidRestorePointsCount		=	RestorePoints.Count(o => o.IsConsistent && !o.IsCorrupted);
		RestorePointsCountIsOk		=	ValidRestorePointsCount >= minRestorePointsCount;

		// Example: all checks pass but 3 valid points against a minimum of 5 gives Warning.
		if (!LastBackupIsOk || !FullBackupIsOk || !LastBackupDateIsOk)
		{
			Result					=	BackupReportObjectResult.Error;
		}
		else if (!RestorePointsCountIsOk)
		{
			Result					=	BackupReportObjectResult.Warning;
		}
		else
		{
			Result					=	BackupReportObjectResult.Success;
		}
	}
}
