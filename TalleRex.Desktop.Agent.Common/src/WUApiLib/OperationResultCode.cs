/*
 * Outcome codes from 0, not started, to 5, aborted, returned by IInstallationResult.ResultCode;
 * success is 2 or 3.
 */
using System.Runtime.InteropServices;

namespace WUApiLib
{
    [TypeIdentifier("b596cc9f-56e5-419e-a622-e01bb457431e", "WUApiLib.OperationResultCode")]
    public enum OperationResultCode
    {
        orcNotStarted = 0,
        orcInProgress = 1,
        orcSucceeded = 2,
        orcSucceededWithErrors = 3,
        orcFailed = 4,
        orcAborted = 5
    }
}
