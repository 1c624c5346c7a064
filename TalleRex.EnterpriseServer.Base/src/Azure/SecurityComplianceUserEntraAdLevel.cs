/*
 * Entra ID license levels 0 to 2, each with display text in a Description attribute; the default
 * is the free level.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    public enum SecurityComplianceUserEntraAdLevel
    {
        [Description("Entra ID Free")]
        EntraIDFree = 0,
        [Description("Entra ID P1")]
        EntraIDP1 = 1,
        [Description("Entra ID P2")]
        EntraIDP2 = 2,
    }
}
