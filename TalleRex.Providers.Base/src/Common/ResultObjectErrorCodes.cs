namespace TalleRex.Providers.Base.ResultObjects
{
    /// <summary>
    /// Error codes a ResultObject carries in ErrorCodes for these failures (PtoService: no such
    /// request; an outside system or the database failed).
    /// </summary>
    public static class ResultObjectErrorCodes
    {
        public const string ObjectNotExists = "OBJECT_NOT_EXISTS";
        public const string ExternalSystemException = "EXTERNAL_SYSTEM_EXCEPTION";
    }
}
