namespace TalleRex.EnterpriseServer.Base.Documentation.Access
{
    /// <summary>
    /// NotSet is 0, the default.
    /// </summary>
    public enum AccessStatus
    {
        NotSet = 0,
        Pending = 1,
        Open = 2,
        // A status TalleRex.EnterpriseServer.Code's access code names that the list above lacks.
        ViewAndChange = 3,
        // Statuses the portal's documentation screens name (TalleRex.Portal.Modules).
        Requested = 4,
        Approved = 5,
        Accepted = 6,
        Accessed = 7,
        // The certificate grid's (TalleRex.Portal.Modules DataTableRowCertificate) in-progress state.
        InProgress = 8,
        // The status of grants TalleRex.Portal.Modules CertificatesViewNew sends with a new certificate.
        Sent = 9
    }
}
