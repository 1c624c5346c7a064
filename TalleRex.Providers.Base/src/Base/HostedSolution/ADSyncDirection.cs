namespace TalleRex.Providers.Base.HostedSolution
{
    public enum ADSyncDirection
    {
        /// <summary>
        /// The zero value makes the panel master whenever no direction is set.
        /// </summary>
        PanelIsMaster = 0,
        RemoteADIsMaster = 1,
        Bidirectional = 2,
        // TalleRex.Portal.Modules DevicesRemoteUsers' name for the direction shown when no setting exists, i.e. the unset value above.
        ToCRM = PanelIsMaster
    }
}
