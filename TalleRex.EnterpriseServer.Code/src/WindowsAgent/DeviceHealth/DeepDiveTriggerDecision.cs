namespace TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth
{
    /// <summary>
    /// What DeepDiveTriggerEvaluator decided for one band change of a device. DeviceAutoDeepDiveService stores it
    /// as a byte in DeviceAutoDeepDiveState.LastDecision (TINYINT), so the values must stay below 256 and keep their
    /// numbers. A collection refused by one of the rate caps is named CapReached by DeepDiveTriggerEvaluation.Capped,
    /// HoldForLimit by the cap report and Capped by the evaluator's remarks: one decision under three names.
    /// </summary>
    public enum DeepDiveTriggerDecision : byte
    {
        Collect = 0,
        ReuseRecentBundle = 1,
        HoldForHysteresis = 2,
        CapReached = 3,
        HoldForLimit = CapReached,
        Capped = CapReached,
        Excluded = 4,
        ServiceLevelNotCovered = 5,
        NotEnabled = 6,
        BandNotConfigured = 7,
        NoPreviousBand = 8,
        NotADownwardTransition = 9,
        Cooldown = 10
    }
}
