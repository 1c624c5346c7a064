/*
 * Drive error flags: NetworkError is 16, so InvalidCredentials | NetworkError = 18; None is 0.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.StorageSpaces
{
    [Flags]
    public enum UserDrivesError
    {
        None = 0,
        MaintenanceMode = 1,
        InvalidCredentials = 2,
        InternalErrorCloudFolders = 4,
        NetworkError = 16
    }
}
