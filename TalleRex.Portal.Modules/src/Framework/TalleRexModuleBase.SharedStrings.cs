namespace TalleRex.Portal
{
    public partial class TalleRexModuleBase
    {
        /// <summary>The shared text of a result code the enterprise server answers with (see PortalUtilsResultCodes).</summary>
        public string GetSharedLocalizedString(string moduleName, int resultCode)
        {
            MessageBoxType messageType;
            return PortalUtils.GetSharedLocalizedString(moduleName, resultCode, out messageType);
        }
    }
}
