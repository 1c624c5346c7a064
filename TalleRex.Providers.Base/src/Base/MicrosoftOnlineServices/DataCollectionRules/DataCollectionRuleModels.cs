/*
 * Request and response shapes for associating a data collection rule with a device and for
 * updating a rule. The update request wraps a full DataCollectionRuleModel together with the
 * workspace, resource group and location it targets.
 */
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.DataCollectionRules
{
    public class AssociateDataCollectionRuleRequest
    {
        public string AzureLocation { get; set; }

        public string ObjectId { get; set; }

        /// <summary>
        /// Guid is a value type, so unlike the string fields this is never null.
        /// </summary>
        public Guid DeviceGuid { get; set; }

        public string OrganizationName { get; set; }

        public string RespurceGroupName { get; set; }

        public string RuleName { get; set; }
    }

    public class AssociateDataCollectionRuleResponse
    {
        public string AssociationId { get; set; }

        public string AssociationName { get; set; }

        public string ObjectId { get; set; }
    }

    public class UpdateDataCollectionRuleRequest
    {
        public string WorkspaceName { get; set; }

        public string ResourceGroup { get; set; }

        public string OrganizationName { get; set; }

        /// <summary>Optional Log Analytics workspace ResourceId.</summary>
        public string WorkspaceId { get; set; }

        public string AzureLocation { get; set; }

        public DataCollectionRuleModel Rule { get; set; }
    }
}
