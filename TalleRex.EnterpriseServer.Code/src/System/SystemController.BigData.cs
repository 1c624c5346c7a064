using System;

namespace TalleRex.EnterpriseServer.Code.System
{
    public partial class SystemController
    {
        public bool IsBigDataDecryptable(string data)
        {
            if (string.IsNullOrEmpty(data))
                return true;
            try
            {
                // The data provider directly: a record that fails is an answer here, not an error to log.
                return !string.IsNullOrEmpty(_securityDataProvider.DecryptBigData(data));
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
