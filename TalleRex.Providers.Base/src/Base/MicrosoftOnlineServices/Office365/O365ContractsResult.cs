/*
 * Result wrapper holding a list of contracts; its empty constructor adds nothing.
 */
using TalleRex.Providers.Base.ResultObjects;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365 {

    public class O365ContractsResult : ValueResultObject<List<O365Contract>> {

        public O365ContractsResult() {
        }
    }
}
