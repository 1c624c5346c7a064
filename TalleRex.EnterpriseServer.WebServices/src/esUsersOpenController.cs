namespace TalleRex.EnterpriseServer.WebServices {
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Http;
    using TalleRex.Core.Web;

    
    [GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [DesignerCategoryAttribute("")]
    [ToolboxItemAttribute(false)]
    [DebuggerStepThroughAttribute]
    [System.Web.Http.RoutePrefixAttribute("esUsersOpen")]
    [SecurityPolicy("CommonPolicy")]
    public class esUsersOpenController : ApiController {
        private esUsersOpen _service = new esUsersOpen();


        [FromBodyAttribute()]
        public class GetUserByEmailArgs {
            public string email { get; set; }
            public string key { get; set; }
        }
        
        [HttpPostAttribute()]
        [RouteAttribute("GetUserByEmail")]
        public TalleRex.EnterpriseServer.UserInfo GetUserByEmail([FromBodyAttribute()] GetUserByEmailArgs body) {
            return _service.GetUserByEmail(body.email, body.key);
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetUserSettings/{userId}/{settingsName}")]
        public TalleRex.EnterpriseServer.UserSettings GetUserSettings(int userId, string settingsName) {
            return _service.GetUserSettings(userId, settingsName);
        }

        [FromBodyAttribute()]
        public class AddSelfCreatedUserArgs {
            public TalleRex.EnterpriseServer.UserInfo user;
            public bool sendLetter;
            public string baseApproveUrl { get; set; }
        }

        [HttpPostAttribute()]
        [RouteAttribute("AddSelfCreatedUser")]
        public int AddSelfCreatedUser([FromBodyAttribute()] AddSelfCreatedUserArgs body) {
            return _service.AddSelfCreatedUser(body.user, body.sendLetter, body.baseApproveUrl);
        }


        [HttpPostAttribute()]
        [RouteAttribute("InviteUser")]
        public void InviteUser([FromBodyAttribute()] string inviteKey) {
            _service.InviteUser(inviteKey);
        }


        [HttpDeleteAttribute()]
        [RouteAttribute("RemoveNeedApprovingForUser/{userId}")]
        public void RemoveNeedApprovingForUser(int userId) {
            _service.RemoveNeedApprovingForUser(userId);
        }
    }
}
