/*
 * Package demand flags; IsActive (1) is the only bit defined.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Security
{
    [Flags]
    public enum DemandPackage
    {
        IsActive = 1
    }
}
