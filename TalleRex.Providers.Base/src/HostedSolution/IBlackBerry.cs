// The provider contract that the server agent's "BlackBerry" service calls (cast from its configured provider).
// Its members are the calls of TalleRex.Server's controller.
using System;
using System.Xml.Serialization;
using TalleRex.Providers.Common;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.Providers.HostedSolution
{
    public interface IBlackBerry
    {
        ResultObject CreateBlackBerryUser(string primaryEmailAddress);
        ResultObject DeleteBlackBerryUser(string primaryEmailAddress);
        BlackBerryUserStatsResult GetBlackBerryUserStats(string primaryEmailAddress);
        ResultObject SetActivationPasswordWithExpirationTime(string primaryEmailAddress, string password, int time);
        ResultObject SetEmailActivationPassword(string primaryEmailAddress);
        ResultObject DeleteDataFromBlackBerryDevice(string primaryEmailAddress);
    }
}
