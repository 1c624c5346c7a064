namespace TalleRex.EnterpriseServer.Base.System;

/// <summary>
/// Numbered from 1, with no zero value defined.
/// </summary>
public enum GeneralAccessTokenTypeEnum
{
    AccessForPasswordsList = 1,
    PrivilegedAccessCreationConfirm = 2,
    DocRequestItemAccessCreationConfirm = 3,
    // The names TalleRex.EnterpriseServer.Code's SystemController gives the public passwords-list link and the privileged-access confirmation
    // (its life span is the TokenPAMCreationConfirmLifeSpan setting).
    PasswordsListViewPublic = AccessForPasswordsList,
    UserPrivateData = PrivilegedAccessCreationConfirm,
    // The name TalleRex.EnterpriseServer.Code's AccessItemsController gives the confirmation of a documentation item access request.
    ProtectedItemAccessRequestConfirm = DocRequestItemAccessCreationConfirm,
}
