namespace TalleRex.Portal
{
    /// <summary>
    /// The shared text of a result code the enterprise server answers with (a negative code is an error): the code is
    /// the message key, as SimpleMessageBox.ShowResultMessage takes it, looked up as PortalUtils does a result key,
    /// with the message box type in the form the module asks for.
    /// </summary>
    public static class PortalUtilsResultCodes
    {
        extension(PortalUtils)
        {
            public static string GetSharedLocalizedString(string moduleName, int resultCode, out MessageBoxType messageType)
            {
                WebPortal.Models.MessageBoxType type;
                var text = PortalUtils.GetSharedLocalizedString(moduleName, resultCode.ToString(), out type);
                messageType = type == WebPortal.Models.MessageBoxType.Success ? MessageBoxType.Success
                    : type == WebPortal.Models.MessageBoxType.Warning ? MessageBoxType.Warning : MessageBoxType.Error;
                return text;
            }

            public static string GetSharedLocalizedString(string moduleName, int resultCode, ref WebPortal.Models.MessageBoxType messageType)
            {
                return PortalUtils.GetSharedLocalizedString(moduleName, resultCode.ToString(), out messageType);
            }
        }
    }
}
