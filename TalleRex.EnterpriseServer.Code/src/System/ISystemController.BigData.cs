namespace TalleRex.EnterpriseServer.Code.System;

public partial interface ISystemController
{
    /// <summary>
    /// False when stored big data (EncryptBigData's form, e.g. an object audit-log record's content) cannot be
    /// decrypted with the database's current key; nothing stored (null or empty) has nothing to fail.
    /// </summary>
    bool IsBigDataDecryptable(string data);
}
