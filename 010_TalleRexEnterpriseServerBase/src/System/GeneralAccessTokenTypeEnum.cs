namespace TalleRex.EnterpriseServer.Base.System;

/// <summary>
/// Numbered from 1, with no zero value defined.
/// </summary>
public enum GeneralAccessTokenTypeEnum
{
    AccessForPasswordsList = 1,
    PrivilegedAccessCreationConfirm = 2,
    DocRequestItemAccessCreationConfirm = 3,
}
