/*
 * Autopilot template settings for join type, deployment mode, template type and account type, each
 * numbered from 1; three of the enums carry Description attributes for display text, and the
 * template type has none.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate
{
    public enum WindowsAutopilotTemplateAzureAdJoinType
    {
        [Description("Microsoft Entra joined")]
        MicrosoftEntraJoined = 1,
        [Description("Microsoft Entra hybrid joined")]
        MicrosoftEntraHybridJoined = 2
    }

    public enum WindowsAutopilotTemplateDeploymentMode
    {
        [Description("User-Driven")]
        UserDriven = 1,
        [Description("Self-Deploying")]
        SelfDeploying = 2
    }

    /// <summary>
    /// Identifies whether the template is the built-in generated one or a user-defined custom one.
    /// </summary>
    public enum WindowsAutopilotTemplateType
    {
        /// <summary>
        /// Default is 1, not 0, so default(WindowsAutopilotTemplateType) is not the Default member.
        /// </summary>
        Default = 1,
        Custom = 2
    }

    public enum WindowsAutopilotTemplateUserAccountType
    {
        [Description("Administrator")]
        Administrator = 1,
        [Description("Standard")]
        Standard = 2
    }
}
