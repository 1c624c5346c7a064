/*
 * ConnectWise company communication types numbered 1 to 10. A Description attribute gives display
 * text where it differs from the name, as "Fax/Home" for FaxHome.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public enum ConnectWiseApiCompanyCommunicationTypeEnum
    {
        Cell = 1,
        Direct = 2,
        Email = 3,
        Fax = 4,
        [Description("Fax/Home")]
        FaxHome = 5,
        Home = 6,
        [Description("Home Email")]
        HomeEmail = 7,
        Pager = 8,
        [Description("Private Email")]
        PrivateEmail = 9,
        Mobile = 10
    }
}
