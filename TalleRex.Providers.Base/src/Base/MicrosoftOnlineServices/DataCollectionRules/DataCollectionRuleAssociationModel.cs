namespace TalleRex.Providers.Base.MicrosoftOnlineServices.DataCollectionRules
{
    /// <summary>One association between a Microsoft.Insights/dataCollectionRules
    /// rule and the resource it applies to.</summary>
    public class DataCollectionRuleAssociationModel
    {
        /// <summary>ARM resource ID of this association.</summary>
        public string Id { get; set; }

        /// <summary>ARM resource name of this association.</summary>
        public string Name { get; set; }

        /// <summary>Full ARM path of the associated
        /// Microsoft.Insights/dataCollectionRules resource.</summary>
        public string DataCollectionRuleId { get; set; }

        /// <summary>
        /// Kept as the raw string state.
        /// </summary>
        public string ProvisioningState { get; set; }
    }
}
