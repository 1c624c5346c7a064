/*
 * Replaces a procedure that returns, for one backed-up object on one device, the latest session of
 * each job up to a given time.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4474, "#13216: [Account > Scheduled Tasks > Generate Veeam Backup Report] Veeam Backup Report Task Causes System Freeze in CYNEDEX")]
    public class Migration4474 : Migration
    {
        public override void Up()
        {
            // The inner query keeps jobs not flagged as deleted (NULL counts as not deleted) that
            // hold a restore point for the object, and takes each job's latest CreationTime at or
            // before @date. The outer join then fetches the full session rows. For example,
            // sessions at 10:00 and 12:00 with @date 11:00 return the 10:00 row, and sessions tied
            // at the top time all come back. NOLOCK reads take no shared locks, so uncommitted
            // rows can be seen.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDeviceBackupLastSessions')
DROP PROCEDURE GetDeviceBackupLastSessions
GO
CREATE PROCEDURE [dbo].[GetDeviceBackupLastSessions]
(
@objectId uniqueidentifier,
@deviceId int,
@date datetime
)
AS
BEGIN
SELECT
	sess.*
FROM DeviceBackupJobSession sess WITH (NOLOCK)
JOIN
(
SELECT
	MAX(sess.CreationTime) as CreationTime,
	sess.JobId,
	sess.DeviceId
FROM DeviceBackupJobSession sess WITH (NOLOCK)
JOIN DeviceBackupStorage storage WITH (NOLOCK)
ON storage.DeviceId = sess.DeviceId AND storage.JobId = sess.JobId
JOIN DeviceBackupRestorePoint point WITH (NOLOCK) ON storage.Id = point.StorageId AND storage.DeviceId = point.DeviceId
JOIN DeviceBackupJob job  WITH (NOLOCK) on job.Id = storage.JobId AND job.DeviceId = storage.DeviceId
WHERE 
	ISNULL(job.IsDeleted,0)=0 
	AND point.ObjectId = @objectId
	AND point.DeviceId = @deviceId
	AND sess.CreationTime <=@date
GROUP BY
	sess.JobId,
	sess.DeviceId) t
ON 
sess.CreationTime=t.CreationTime 
AND sess.JobId = t.JobId 
AND sess.DeviceId = t.DeviceId
END
GO
        ");
        }

        public override void Down()
        {
        }
    }
}
