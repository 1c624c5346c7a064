using System;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        /// <summary>OpenCryptoKey for a body that returns nothing (the key is open while it runs).</summary>
        public void OpenCryptoKey(Action action) => OpenCryptoKey(_ => { action(); return true; });
    }
}
