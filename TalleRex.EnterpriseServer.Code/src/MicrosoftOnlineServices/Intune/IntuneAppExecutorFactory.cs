/*
 * Picks an executor for an Intune app entity from its integer Type, passing the entity and,
 * optionally, the app info mapped from it into the executor's constructor. Two types yield null
 * and any unmatched value throws ArgumentOutOfRangeException.
 */
using System;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune.Executors;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.Providers.Base.Intune.Base;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune
{
    public class IntuneAppExecutorFactory : IIntuneAppExecutorFactory
    {
        /// <summary>
        /// When false, ToIntuneAppInfo is never called and every executor receives null app info.
        /// </summary>
        private readonly bool _mapAppInfo;

        public IntuneAppExecutorFactory(bool mapAppInfo = true)
        {
            _mapAppInfo = mapAppInfo;
        }

        public IIntuneAppExecutor Create(IntuneAppsEntity intuneApp)
        {
            // Mapping runs before the type is examined, so it also happens for types that return
            // null or throw.
            var appInfo = _mapAppInfo ? intuneApp.ToIntuneAppInfo() : null;
            // Type is an int, so each enum member is cast to compare; OSDBased and Enroll give
            // null, which callers must check before use.
            return intuneApp.Type switch
            {
                (int)IntuneAppType.OSDBased => null,
                (int)IntuneAppType.Win32Based => new IntuneWinAppExecutor(intuneApp, appInfo),
                (int)IntuneAppType.Enroll => null,
                (int)IntuneAppType.Win365Based => new Win365AppExecutor(intuneApp, appInfo),
                (int)IntuneAppType.Autopilot => new AutopilotAppExecutor(intuneApp, appInfo),
                (int)IntuneAppType.AutopilotBeta => new AutopilotBetaAppExecutor(intuneApp, appInfo),
                (int)IntuneAppType.Pureview => new PureviewAppExecutor(intuneApp, appInfo),
                (int)IntuneAppType.HuntressName => new HuntressAppExecutor(intuneApp, appInfo),
                _ => throw new ArgumentOutOfRangeException("appInfo.Type")
            };
        }
    }
}
