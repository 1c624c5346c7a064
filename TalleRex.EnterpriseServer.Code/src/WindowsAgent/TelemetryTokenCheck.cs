namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    /// <summary>
    /// The outcome of checking a telemetry token: only Ok lets the caller through; SigningKeyUnavailable means the
    /// server could not load its signing key, every other value is a token fault.
    /// </summary>
    public enum TelemetryTokenCheck
    {
        Ok,
        Malformed,
        BadSignature,
        DeviceMismatch,
        Expired,
        SigningKeyUnavailable,

        // The names the telemetry relay reads for the same outcomes.
        Valid = Ok,
        Key = SigningKeyUnavailable
    }
}
