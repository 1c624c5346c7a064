// The "BlackBerry" service that TalleRex.Server's BlackBerryController creates with `new BlackBerry()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using System.Xml.Serialization;
using TalleRex.Core.Web;
using TalleRex.Providers.Common;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.Providers.BlackBerry
{
    public class BlackBerry : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.HostedSolution.IBlackBerry BlackBerryProvider
        {
            get { return (TalleRex.Providers.HostedSolution.IBlackBerry)Provider; }
        }

        public ResultObject CreateBlackBerryUser(string primaryEmailAddress)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateBlackBerryUser", ProviderSettings.ProviderName);
                var result = BlackBerryProvider.CreateBlackBerryUser(primaryEmailAddress);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateBlackBerryUser", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateBlackBerryUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ResultObject DeleteBlackBerryUser(string primaryEmailAddress)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteBlackBerryUser", ProviderSettings.ProviderName);
                var result = BlackBerryProvider.DeleteBlackBerryUser(primaryEmailAddress);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteBlackBerryUser", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteBlackBerryUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public BlackBerryUserStatsResult GetBlackBerryUserStats(string primaryEmailAddress)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetBlackBerryUserStats", ProviderSettings.ProviderName);
                var result = BlackBerryProvider.GetBlackBerryUserStats(primaryEmailAddress);
                TalleRex.Core.Log.WriteEnd("'{0}' GetBlackBerryUserStats", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetBlackBerryUserStats", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ResultObject SetActivationPasswordWithExpirationTime(string primaryEmailAddress, string password, int time)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetActivationPasswordWithExpirationTime", ProviderSettings.ProviderName);
                var result = BlackBerryProvider.SetActivationPasswordWithExpirationTime(primaryEmailAddress, password, time);
                TalleRex.Core.Log.WriteEnd("'{0}' SetActivationPasswordWithExpirationTime", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetActivationPasswordWithExpirationTime", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ResultObject SetEmailActivationPassword(string primaryEmailAddress)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetEmailActivationPassword", ProviderSettings.ProviderName);
                var result = BlackBerryProvider.SetEmailActivationPassword(primaryEmailAddress);
                TalleRex.Core.Log.WriteEnd("'{0}' SetEmailActivationPassword", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetEmailActivationPassword", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ResultObject DeleteDataFromBlackBerryDevice(string primaryEmailAddress)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteDataFromBlackBerryDevice", ProviderSettings.ProviderName);
                var result = BlackBerryProvider.DeleteDataFromBlackBerryDevice(primaryEmailAddress);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteDataFromBlackBerryDevice", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteDataFromBlackBerryDevice", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}
