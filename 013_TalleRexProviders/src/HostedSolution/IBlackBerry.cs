// The provider contract that the server agent's "BlackBerry" service calls (cast from its configured provider);
// no folder of the first commit declares it. Its members are the calls of 044's controller.
using System;
using System.Xml.Serialization;
using TalleRex.Providers.Common;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.Providers.HostedSolution
{
    public interface IBlackBerry
    {
        void CreateBlackBerryUser(string primaryEmailAddress);
        void DeleteBlackBerryUser(string primaryEmailAddress);
        void GetBlackBerryUserStats(string primaryEmailAddress);
        void SetActivationPasswordWithExpirationTime(string primaryEmailAddress, string password, int time);
        void SetEmailActivationPassword(string primaryEmailAddress);
        void DeleteDataFromBlackBerryDevice(string primaryEmailAddress);
    }
}
