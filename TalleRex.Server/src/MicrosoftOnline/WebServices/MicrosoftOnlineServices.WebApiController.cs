/*
 * Exposes HTTP endpoints through ASP.NET Web API attribute routing, and each action hands its
 * input straight to the _service field and returns that call's result, or nothing for void
 * actions. Most actions are POST and bind the request body to a small nested args class. They copy
 * its properties into locals and pass them positionally to the service method of the same name, so
 * each args class and its call must stay in step with the service signature. Actions with a single
 * input bind that type directly from the body, and the GET actions take input from the route path
 * or have none. No action validates, transforms or catches anything: reference fields left out of
 * the body arrive as null, value fields take their defaults, and service exceptions propagate out
 * of the action.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.Contacts;
using TalleRex.Providers.Base.ExchangeOnlineServices.Retentions;

namespace TalleRex.Providers.MicrosoftOnline.WebServices
{
	public partial class MicrosoftOnlineServicesController : ApiController
	{
                /// <summary>
                /// Binds the whole request body to a FileNameContainer and passes it to the
                /// service. The action is void, so the caller gets no value back and sees only
                /// whether the request completed or failed.
                /// </summary>
                [Route("PersonalStorageTryOpen")]
		[HttpPost()]
		public  void PersonalStorageTryOpen([FromBody] FileNameContainer pstFile) {
		    	_service.PersonalStorageTryOpen(pstFile);
		        	}


                /// <summary>
                /// Same shape as PersonalStorageTryOpen: the FileNameContainer body goes to the
                /// service's PersonalStorageCreate and nothing is returned. These two actions take
                /// the container type, whereas the sub-folder and message actions below take the
                /// file name as a plain string field.
                /// </summary>
                [Route("PersonalStorageCreate")]
		[HttpPost()]
		public  void PersonalStorageCreate([FromBody] FileNameContainer pstFile) {
		    	_service.PersonalStorageCreate(pstFile);
		        	}

                /// <summary>
                /// Unpacks a two-field body and forwards pstFile, then folder. Both are strings, so
                /// swapping them would still compile while sending the wrong values. If the request
                /// has no body, Web API leaves body null and the first property read throws
                /// NullReferenceException before the service is reached.
                /// </summary>
                [Route("PersonalStorageRootFolderAddSubFolder")]
		[HttpPost()]
		public  void PersonalStorageRootFolderAddSubFolder([FromBody] PersonalStorageRootFolderAddSubFolderArgs body) {
			    		string pstFile = body.pstFile;
			string folder = body.folder;
		    	_service.PersonalStorageRootFolderAddSubFolder(pstFile, folder);
		        	}
	/// <summary>
	/// Body shape for PersonalStorageRootFolderAddSubFolder, declared as a public class nested in
	/// the controller. Its property names are the keys the client sends, and the JSON serializer
	/// skips unknown keys, so a renamed property silently binds to null.
	/// </summary>
	public class PersonalStorageRootFolderAddSubFolderArgs {
		public string pstFile { get; set; }
		public string folder { get; set; }
	}



                /// <summary>
                /// Forwards four body fields in the order file name, folder id, folder class,
                /// message bytes. In a JSON body the byte array is expected as a base64 string. A
                /// missing mapiMessage arrives as null, not as an empty array, and is passed on as
                /// such.
                /// </summary>
                [Route("AddMessageToPstFolder")]
		[HttpPost()]
		public  void AddMessageToPstFolder([FromBody] AddMessageToPstFolderArgs body) {
			    		string pstFileName = body.pstFileName;
			string folderIdFromPst = body.folderIdFromPst;
			string folderClass = body.folderClass;
			byte[] mapiMessage = body.mapiMessage;
		    	_service.AddMessageToPstFolder(pstFileName, folderIdFromPst, folderClass, mapiMessage);
		        	}
	/// <summary>
	/// Argument holder for AddMessageToPstFolder. folderIdFromPst and folderClass travel as strings
	/// and are passed on exactly as received, with no format check here.
	/// </summary>
	public class AddMessageToPstFolderArgs {
		public string pstFileName { get; set; }
		public string folderIdFromPst { get; set; }
		public string folderClass { get; set; }
		public byte[] mapiMessage { get; set; }
	}


                /// <summary>
                /// Takes the same file-and-folder pair as AddMessageToPstFolder but no message, and
                /// folderClass is passed as the third argument. All three values are strings and
                /// positional, so their order must match the service signature.
                /// </summary>
                [Route("ChangePstFolderClass")]
		[HttpPost()]
		public  void ChangePstFolderClass([FromBody] ChangePstFolderClassArgs body) {
			    		string pstFileName = body.pstFileName;
			string folderIdFromPst = body.folderIdFromPst;
			string folderClass = body.folderClass;
		    	_service.ChangePstFolderClass(pstFileName, folderIdFromPst, folderClass);
		        	}
	/// <summary>
	/// Uses the same three key names as the first three properties of AddMessageToPstFolderArgs, so
	/// a client can build both bodies the same way.
	/// </summary>
	public class ChangePstFolderClassArgs {
		public string pstFileName { get; set; }
		public string folderIdFromPst { get; set; }
		public string folderClass { get; set; }
	}

		/// <summary>
		/// Binds the body directly to OrganizationO365Settings with no wrapper and returns the
		/// service's GuestUser array as the response body. The settings are read from the request
		/// body, which is why this read is routed as POST.
		/// </summary>
		[Route("GetGuestUsers")]
		[HttpPost()]
		public  TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser[]  GetGuestUsers([FromBody] TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
		    		return _service.GetGuestUsers(o365Settings);
		        	}

                /// <summary>
                /// Wraps the settings together with objectId because Web API binds at most one
                /// action parameter from the body. The service then receives them as two separate
                /// arguments.
                /// </summary>
                [Route("GetGuestUser")]
		[HttpPost()]
		public  TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser  GetGuestUser([FromBody] GetGuestUserArgs body) {
			    		TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings = body.o365Settings;
			string objectId = body.objectId;
		    		return _service.GetGuestUser(o365Settings, objectId);
		        	}
	/// <summary>
	/// Body for GetGuestUser. o365Settings is a full settings object and objectId a plain string;
	/// either one left out of the body is null.
	/// </summary>
	public class GetGuestUserArgs {
		public TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings { get; set; }
		public string objectId { get; set; }
	}

		/// <summary>
		/// Same input as GetGuestUser but returns nothing. objectId is passed through as sent, so
		/// an empty or unknown id reaches the service unchanged.
		/// </summary>
		[Route("RemoveGuestUser")]
		[HttpPost()]
		public  void RemoveGuestUser([FromBody] RemoveGuestUserArgs body) {
			    		TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings = body.o365Settings;
			string objectId = body.objectId;
		    	_service.RemoveGuestUser(o365Settings, objectId);
		        	}
	public class RemoveGuestUserArgs {
		public TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings { get; set; }
		public string objectId { get; set; }
	}


		/// <summary>
		/// Passes five values to the service: settings, email, invite message and redirect URL from
		/// locals, plus displayName read straight from the body. The service's string result
		/// becomes the response body. If the body omits displayName, null is passed.
		/// </summary>
		[Route("InviteGuestUser")]
		[HttpPost()]
		public  string InviteGuestUser([FromBody] InviteGuestUserArgs body) {
			    		TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings = body.o365Settings;
			string email = body.email;
			string inviteMessage = body.inviteMessage;
			string redirectUrl = body.redirectUrl;
		    		return _service.InviteGuestUser(o365Settings, email, inviteMessage, redirectUrl, body.displayName);
		        	}
	/// <summary>
	/// Body for InviteGuestUser. All four strings are optional at binding time: any key left out
	/// simply becomes null.
	/// </summary>
	public class InviteGuestUserArgs {
		public TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings { get; set; }
		public string email { get; set; }
		public string inviteMessage { get; set; }
		public string redirectUrl { get; set; }
		public string displayName { get; set; }
	}

		/// <summary>
		/// A GET action: userPrincipalName is bound from a URL path segment, not from a body, so
		/// characters reserved in URL paths must be encoded by the caller. Unlike the POST actions,
		/// no credentials or settings object accompanies the name. The service's bool is returned
		/// as the response body.
		/// </summary>
		[HttpGet()]
		[Route("IsMfaEnabled/{userPrincipalName}")]
		public  bool IsMfaEnabled(string userPrincipalName) {
		    		return _service.IsMfaEnabled(userPrincipalName);
		        	}

		/// <summary>
		/// Forwards credentials, organization id, account name and rule identity, in that order,
		/// and returns the service's ResultObject as the response body.
		/// </summary>
		[Route("RemoveMailboxRule")]
		[HttpPost()]
		public  TalleRex.Providers.Common.ResultObject RemoveMailboxRule([FromBody] RemoveMailboxRuleArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string organizationId = body.organizationId;
			string accountName = body.accountName;
			string identity = body.identity;
		    		return _service.RemoveMailboxRule(credentials, organizationId, accountName, identity);
		        	}
	/// <summary>
	/// The three string properties are passed positionally. Swapping accountName and identity would
	/// compile yet send the wrong values to the service.
	/// </summary>
	public class RemoveMailboxRuleArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string organizationId { get; set; }
		public string accountName { get; set; }
		public string identity { get; set; }
	}

                /// <summary>
                /// Takes the RemoveMailboxRule fields plus a rule object. In the service call the
                /// rule sits between accountName and identity, whereas RemoveMailboxRule passes
                /// identity directly after accountName.
                /// </summary>
                [Route("UpdateMailboxRule")]
		[HttpPost()]
		public  TalleRex.Providers.Common.ResultObject UpdateMailboxRule([FromBody] UpdateMailboxRuleArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string organizationId = body.organizationId;
			string accountName = body.accountName;
			TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleInstance rule = body.rule;
			string identity = body.identity;
		    		return _service.UpdateMailboxRule(credentials, organizationId, accountName, rule, identity);
		        	}
	/// <summary>
	/// Body for UpdateMailboxRule. identity and rule are separate fields, so the identity sent here
	/// is what the service receives as its last argument, regardless of what the rule object holds.
	/// </summary>
	public class UpdateMailboxRuleArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string organizationId { get; set; }
		public string accountName { get; set; }
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleInstance rule { get; set; }
		public string identity { get; set; }
	}

		/// <summary>
		/// Adds a bool moveUp after identity. A body that omits moveUp binds it to false, so the
		/// service receives exactly what an explicit false would give.
		/// </summary>
		[Route("MoveMailboxRule")]
		[HttpPost()]
		public  TalleRex.Providers.Common.ResultObject MoveMailboxRule([FromBody] MoveMailboxRuleArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string organizationId = body.organizationId;
			string accountName = body.accountName;
			string identity = body.identity;
			bool moveUp = body.moveUp;
		    		return _service.MoveMailboxRule(credentials, organizationId, accountName, identity, moveUp);
		        	}
	public class MoveMailboxRuleArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string organizationId { get; set; }
		public string accountName { get; set; }
		public string identity { get; set; }
		/// <summary>
		/// A value type: absent from the body it stays false, because a bool cannot be null.
		/// </summary>
		public bool moveUp { get; set; }
	}

		/// <summary>
		/// Carries no identity, unlike the update, move and remove actions. The string the service
		/// returns is passed back as the response body.
		/// </summary>
		[Route("CreateMailboxRule")]
		[HttpPost()]
		public  string CreateMailboxRule([FromBody] CreateMailboxRuleArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string organizationId = body.organizationId;
			string accountName = body.accountName;
			TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleInstance rule = body.rule;
		    		return _service.CreateMailboxRule(credentials, organizationId, accountName, rule);
		        	}
	public class CreateMailboxRuleArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string organizationId { get; set; }
		public string accountName { get; set; }
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleInstance rule { get; set; }
	}

                /// <summary>
                /// Binds the credentials alone as the body and returns the service's classification
                /// array unchanged.
                /// </summary>
                [Route("GetMessageClassification")]
		[HttpPost()]
		public  TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleMessageClassification[]  GetMessageClassification([FromBody] TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials) {
		    		return _service.GetMessageClassification(credentials);
		        	}

		/// <summary>
		/// The property here is spelled organizationid with a lowercase i, unlike organizationId in
		/// the other mailbox rule args. It is still forwarded as the second service argument.
		/// </summary>
		[Route("GetMailboxRules")]
		[HttpPost()]
		public  TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleInstance[]  GetMailboxRules([FromBody] GetMailboxRulesArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string organizationid = body.organizationid;
			string accountName = body.accountName;
			string identity = body.identity;
		    		return _service.GetMailboxRules(credentials, organizationid, accountName, identity);
		        	}
	public class GetMailboxRulesArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string organizationid { get; set; }
		public string accountName { get; set; }
		public string identity { get; set; }
	}

		/// <summary>
		/// Takes no organization id, unlike the create, update, move and remove rule actions. The
		/// service's bool is returned directly, and what false means is decided by the service.
		/// </summary>
		[Route("EnableMailboxRule")]
		[HttpPost()]
		public  bool EnableMailboxRule([FromBody] EnableMailboxRuleArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string accountName = body.accountName;
			string identity = body.identity;
		    		return _service.EnableMailboxRule(credentials, accountName, identity);
		        	}
	public class EnableMailboxRuleArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string accountName { get; set; }
		public string identity { get; set; }
	}

                /// <summary>
                /// Mirror of EnableMailboxRule with the same three inputs in the same order,
                /// calling the service's DisableMailboxRule instead.
                /// </summary>
                [Route("DisableMailboxRule")]
		[HttpPost()]
		public  bool DisableMailboxRule([FromBody] DisableMailboxRuleArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string accountName = body.accountName;
			string identity = body.identity;
		    		return _service.DisableMailboxRule(credentials, accountName, identity);
		        	}
	public class DisableMailboxRuleArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string accountName { get; set; }
		public string identity { get; set; }
	}

		/// <summary>
		/// getOnlyBasicInfo is a bool, so a body carrying only credentials and identity binds it to
		/// false, and the service receives false unless the caller sets it explicitly.
		/// </summary>
		[Route("GetTransportRules")]
		[HttpPost()]
		public  TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule[]  GetTransportRules([FromBody] GetTransportRulesArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string identity = body.identity;
			bool getOnlyBasicInfo = body.getOnlyBasicInfo;
		    		return _service.GetTransportRules(credentials, identity, getOnlyBasicInfo);
		        	}
	public class GetTransportRulesArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string identity { get; set; }
		public bool getOnlyBasicInfo { get; set; }
	}

		/// <summary>
		/// Forwards credentials and the whole transport rule object and returns the service's
		/// string as the response body. No field of the rule is checked here.
		/// </summary>
		[Route("CreateTransportRule")]
		[HttpPost()]
		public  string CreateTransportRule([FromBody] CreateTransportRuleArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule rule = body.rule;
		    		return _service.CreateTransportRule(credentials, rule);
		        	}
	public class CreateTransportRuleArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule rule { get; set; }
	}

                /// <summary>
                /// Same body shape as CreateTransportRule, but the service returns a bool. The args
                /// class has no separate identity field, so anything the update needs to find the
                /// rule must travel inside the rule object.
                /// </summary>
                [Route("UpdateTransportRule")]
		[HttpPost()]
		public  bool UpdateTransportRule([FromBody] UpdateTransportRuleArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule rule = body.rule;
		    		return _service.UpdateTransportRule(credentials, rule);
		        	}
	public class UpdateTransportRuleArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule rule { get; set; }
	}

		/// <summary>
		/// Names the rule by a string identity alone, with no rule object, and returns the
		/// service's bool.
		/// </summary>
		[Route("RemoveTransportRule")]
		[HttpPost()]
		public  bool RemoveTransportRule([FromBody] RemoveTransportRuleArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string identity = body.identity;
		    		return _service.RemoveTransportRule(credentials, identity);
		        	}
	public class RemoveTransportRuleArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string identity { get; set; }
	}


		/// <summary>
		/// Same credentials-plus-identity body as RemoveTransportRule, forwarded to the service's
		/// EnableTransportRule.
		/// </summary>
		[Route("EnableTransportRule")]
		[HttpPost()]
		public  bool EnableTransportRule([FromBody] EnableTransportRuleArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string identity = body.identity;
		    		return _service.EnableTransportRule(credentials, identity);
		        	}
	public class EnableTransportRuleArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string identity { get; set; }
	}

		/// <summary>
		/// Counterpart of EnableTransportRule with an identical body, calling DisableTransportRule.
		/// </summary>
		[Route("DisableTransportRule")]
		[HttpPost()]
		public  bool DisableTransportRule([FromBody] DisableTransportRuleArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string identity = body.identity;
		    		return _service.DisableTransportRule(credentials, identity);
		        	}
	public class DisableTransportRuleArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string identity { get; set; }
	}


		/// <summary>
		/// priority is an int, so an omitted value binds to 0 and the service is called with
		/// priority 0. No range check happens here: a negative number sent by the client is passed
		/// through as is.
		/// </summary>
		[Route("UpdateTransportRulePriority")]
		[HttpPost()]
		public  bool UpdateTransportRulePriority([FromBody] UpdateTransportRulePriorityArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string identity = body.identity;
			int priority = body.priority;
		    		return _service.UpdateTransportRulePriority(credentials, identity, priority);
		        	}
	public class UpdateTransportRulePriorityArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string identity { get; set; }
		public int priority { get; set; }
	}

		/// <summary>
		/// Returns the service's array for the given identity. The identity is forwarded unchanged,
		/// so how an empty or null value is treated depends on the service.
		/// </summary>
		[Route("GetExchangeOnlineDynamicDistributionGroups")]
		[HttpPost()]
		public  TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup[]  GetExchangeOnlineDynamicDistributionGroups([FromBody] GetExchangeOnlineDynamicDistributionGroupsArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string identity = body.identity;
		    		return _service.GetExchangeOnlineDynamicDistributionGroups(credentials, identity);
		        	}
	public class GetExchangeOnlineDynamicDistributionGroupsArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string identity { get; set; }
	}

		/// <summary>
		/// Creation takes the group object and returns the service's string result as the response
		/// body.
		/// </summary>
		[Route("CreateExchangeOnlineDynamicDistributionGroup")]
		[HttpPost()]
		public  string CreateExchangeOnlineDynamicDistributionGroup([FromBody] CreateExchangeOnlineDynamicDistributionGroupArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup group = body.group;
		    		return _service.CreateExchangeOnlineDynamicDistributionGroup(credentials, group);
		        	}
	public class CreateExchangeOnlineDynamicDistributionGroupArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup group { get; set; }
	}

                /// <summary>
                /// Takes a full group object, like the create action, but returns the service's
                /// bool instead of a string.
                /// </summary>
                [Route("UpdateExchangeOnlineDynamicDistributionGroup")]
		[HttpPost()]
		public  bool UpdateExchangeOnlineDynamicDistributionGroup([FromBody] UpdateExchangeOnlineDynamicDistributionGroupArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup group = body.group;
		    		return _service.UpdateExchangeOnlineDynamicDistributionGroup(credentials, group);
		        	}
	public class UpdateExchangeOnlineDynamicDistributionGroupArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup group { get; set; }
	}

		/// <summary>
		/// Removal needs only the identity string. The bool result comes straight from the service.
		/// </summary>
		[Route("RemoveExchangeOnlineDynamicDistributionGroup")]
		[HttpPost()]
		public  bool RemoveExchangeOnlineDynamicDistributionGroup([FromBody] RemoveExchangeOnlineDynamicDistributionGroupArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string identity = body.identity;
		    		return _service.RemoveExchangeOnlineDynamicDistributionGroup(credentials, identity);
		        	}
	public class RemoveExchangeOnlineDynamicDistributionGroupArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string identity { get; set; }
	}

                /// <summary>
                /// The dynamic distribution group settings come in get/update pairs from here on.
                /// Each get takes credentials plus identity and returns one settings object, and
                /// each update takes credentials plus that object and returns a bool.
                /// </summary>
                [Route("GetDynamicDistributionGroupMailTip")]
		[HttpPost()]
		public  TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMailTip  GetDynamicDistributionGroupMailTip([FromBody] GetDynamicDistributionGroupMailTipArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string identity = body.identity;
		    		return _service.GetDynamicDistributionGroupMailTip(credentials, identity);
		        	}
	public class GetDynamicDistributionGroupMailTipArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string identity { get; set; }
	}

		/// <summary>
		/// The settings object is carried in a property named group, although its type is the
		/// MailTip class. The same naming holds for the other update args classes below.
		/// </summary>
		[Route("UpdateDynamicDistributionGroupMailTip")]
		[HttpPost()]
		public  bool UpdateDynamicDistributionGroupMailTip([FromBody] UpdateDynamicDistributionGroupMailTipArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMailTip group = body.group;
		    		return _service.UpdateDynamicDistributionGroupMailTip(credentials, group);
		        	}
	public class UpdateDynamicDistributionGroupMailTipArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMailTip group { get; set; }
	}

		/// <summary>
		/// Get half of the delivery management pair: the identity selects the group, and the
		/// service's object is returned unchanged.
		/// </summary>
		[Route("GetDynamicDistributionGroupDeliveryManagement")]
		[HttpPost()]
		public  TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDeliveryManagement  GetDynamicDistributionGroupDeliveryManagement([FromBody] GetDynamicDistributionGroupDeliveryManagementArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string identity = body.identity;
		    		return _service.GetDynamicDistributionGroupDeliveryManagement(credentials, identity);
		        	}
	public class GetDynamicDistributionGroupDeliveryManagementArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string identity { get; set; }
	}

		/// <summary>
		/// Update half of the delivery management pair. The group property holds the settings
		/// object, and the service's bool is returned.
		/// </summary>
		[Route("UpdateDynamicDistributionGroupDeliveryManagement")]
		[HttpPost()]
		public  bool UpdateDynamicDistributionGroupDeliveryManagement([FromBody] UpdateDynamicDistributionGroupDeliveryManagementArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDeliveryManagement group = body.group;
		    		return _service.UpdateDynamicDistributionGroupDeliveryManagement(credentials, group);
		        	}
	public class UpdateDynamicDistributionGroupDeliveryManagementArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDeliveryManagement group { get; set; }
	}

		/// <summary>
		/// Get half of the delegation pair, with the same credentials-plus-identity body as the
		/// other get actions.
		/// </summary>
		[Route("GetDynamicDistributionGroupDelegation")]
		[HttpPost()]
		public  TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDelegation  GetDynamicDistributionGroupDelegation([FromBody] GetDynamicDistributionGroupDelegationArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string identity = body.identity;
		    		return _service.GetDynamicDistributionGroupDelegation(credentials, identity);
		        	}
	public class GetDynamicDistributionGroupDelegationArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string identity { get; set; }
	}

                /// <summary>
                /// Update half of the delegation pair. The object read from the body's group key is
                /// passed whole to the service.
                /// </summary>
                [Route("UpdateDynamicDistributionGroupDelegation")]
		[HttpPost()]
		public  bool UpdateDynamicDistributionGroupDelegation([FromBody] UpdateDynamicDistributionGroupDelegationArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDelegation group = body.group;
		    		return _service.UpdateDynamicDistributionGroupDelegation(credentials, group);
		        	}
	public class UpdateDynamicDistributionGroupDelegationArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDelegation group { get; set; }
	}

		/// <summary>
		/// Get half of the message approval pair. The identity is forwarded as sent.
		/// </summary>
		[Route("GetDynamicDistributionGroupMessageApproval")]
		[HttpPost()]
		public  TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMessageApproval  GetDynamicDistributionGroupMessageApproval([FromBody] GetDynamicDistributionGroupMessageApprovalArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string identity = body.identity;
		    		return _service.GetDynamicDistributionGroupMessageApproval(credentials, identity);
		        	}
	public class GetDynamicDistributionGroupMessageApprovalArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string identity { get; set; }
	}


		/// <summary>
		/// Update half of the message approval pair. A body without the group key passes null to
		/// the service.
		/// </summary>
		[Route("UpdateDynamicDistributionGroupMessageApproval")]
		[HttpPost()]
		public  bool UpdateDynamicDistributionGroupMessageApproval([FromBody] UpdateDynamicDistributionGroupMessageApprovalArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMessageApproval group = body.group;
		    		return _service.UpdateDynamicDistributionGroupMessageApproval(credentials, group);
		        	}
	public class UpdateDynamicDistributionGroupMessageApprovalArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMessageApproval group { get; set; }
	}

                /// <summary>
                /// Get half of the email options pair, the last of the group settings reads.
                /// </summary>
                [Route("GetDynamicDistributionGroupEmailOptions")]
		[HttpPost()]
		public  TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupEmailOptions  GetDynamicDistributionGroupEmailOptions([FromBody] GetDynamicDistributionGroupEmailOptionsArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string identity = body.identity;
		    		return _service.GetDynamicDistributionGroupEmailOptions(credentials, identity);
		        	}
	public class GetDynamicDistributionGroupEmailOptionsArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string identity { get; set; }
	}

		/// <summary>
		/// Update half of the email options pair, returning the service's bool.
		/// </summary>
		[Route("UpdateDynamicDistributionGroupEmailOptions")]
		[HttpPost()]
		public  bool UpdateDynamicDistributionGroupEmailOptions([FromBody] UpdateDynamicDistributionGroupEmailOptionsArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupEmailOptions group = body.group;
		    		return _service.UpdateDynamicDistributionGroupEmailOptions(credentials, group);
		        	}
	public class UpdateDynamicDistributionGroupEmailOptionsArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupEmailOptions group { get; set; }
	}

		/// <summary>
		/// Reads the organization settings from the body into a parameter named o365Setting,
		/// singular, unlike the guest user actions. The name does not affect binding because the
		/// whole body binds to it. The service's device array is the response body.
		/// </summary>
		[Route("GetAllDevices")]
		[HttpPost()]
		public  TalleRex.Providers.MicrosoftOnlineServices.AzureAD.AadDevice[]  GetAllDevices([FromBody] TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Setting) {
		    		return _service.GetAllDevices(o365Setting);
		        	}

                /// <summary>
                /// Passes automapping straight from the body rather than through a local. Omitted,
                /// it binds to false and the service receives false.
                /// </summary>
                [Route("AddMailboxPermissionFullAccess")]
		[HttpPost()]
		public  bool AddMailboxPermissionFullAccess([FromBody] AddMailboxPermissionFullAccessArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string accessForIdentity = body.accessForIdentity;
			string accessByIdentity = body.accessByIdentity;
		    		return _service.AddMailboxPermissionFullAccess(credentials, accessForIdentity, accessByIdentity, body.automapping);
		        	}
	public class AddMailboxPermissionFullAccessArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string accessForIdentity { get; set; }
		public string accessByIdentity { get; set; }
		public bool automapping { get; set; }
	}

		/// <summary>
		/// Uses the same two identities as AddMailboxPermissionFullAccess but no automapping flag,
		/// and returns the service's bool.
		/// </summary>
		[Route("IsMailboxPermissionFullAccessExist")]
		[HttpPost()]
		public  bool IsMailboxPermissionFullAccessExist([FromBody] IsMailboxPermissionFullAccessExistArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string accessForIdentity = body.accessForIdentity;
			string accessByIdentity = body.accessByIdentity;
		    		return _service.IsMailboxPermissionFullAccessExist(credentials, accessForIdentity, accessByIdentity);
		        	}
	public class IsMailboxPermissionFullAccessExistArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string accessForIdentity { get; set; }
		public string accessByIdentity { get; set; }
	}

		/// <summary>
		/// The other GET action, and the only one with no input at all: no credentials are bound,
		/// and the service's Label array becomes the response body.
		/// </summary>
		[HttpGet()]
		[Route("GetAipLabels")]
		public  TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection.Label[]  GetAipLabels() {
		    		return _service.GetAipLabels();
		        	}

		/// <summary>
		/// Credentials-only body. The service returns a List here rather than an array, and it is
		/// serialized the same way as a JSON array.
		/// </summary>
		[Route("GetRMSTemplate")]
		[HttpPost()]
		public  System.Collections.Generic.List<TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineRMSTemplate>  GetRMSTemplate([FromBody] TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials) {
		    		return _service.GetRMSTemplate(credentials);
		        	}

		/// <summary>
		/// Same credentials-only pattern as GetRMSTemplate, returning the service's configuration
		/// list.
		/// </summary>
		[Route("GetOMEConfiguration")]
		[HttpPost()]
		public  System.Collections.Generic.List<TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineOMEConfiguration>  GetOMEConfiguration([FromBody] TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials) {
		    		return _service.GetOMEConfiguration(credentials);
		        	}

		/// <summary>
		/// Same credentials-only pattern, returning the service's data classification list.
		/// </summary>
		[Route("GetDataClassification")]
		[HttpPost()]
		public  System.Collections.Generic.List<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDataClassification>  GetDataClassification([FromBody] TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials) {
		    		return _service.GetDataClassification(credentials);
		        	}

		/// <summary>
		/// Returns the service's bool for the given email. The address is neither normalized nor
		/// checked here, so case and surrounding spaces reach the service as sent.
		/// </summary>
		[Route("ContactExistWithEmail")]
		[HttpPost()]
		public  bool ContactExistWithEmail([FromBody] ContactExistWithEmailArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string email = body.email;
		    		return _service.ContactExistWithEmail(credentials, email);
		        	}
	public class ContactExistWithEmailArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string email { get; set; }
	}

		/// <summary>
		/// Void removal by identity. The caller gets no value back, only whether the request
		/// completed or failed.
		/// </summary>
		[Route("RemoveContact")]
		[HttpPost()]
		public  void RemoveContact([FromBody] RemoveContactArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string identity = body.identity;
		    	_service.RemoveContact(credentials, identity);
		        	}
	public class RemoveContactArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string identity { get; set; }
	}

                /// <summary>
                /// Returns the service's contact for the identity as the response body.
                /// </summary>
                [Route("GetContact")]
		[HttpPost()]
		public  TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContact  GetContact([FromBody] GetContactArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string identity = body.identity;
		    		return _service.GetContact(credentials, identity);
		        	}
	public class GetContactArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string identity { get; set; }
	}

		/// <summary>
		/// Passes identity and contact as separate arguments. The identity used for the call is
		/// therefore whatever the body's identity key holds, independent of anything inside the
		/// contact object.
		/// </summary>
		[Route("SetContact")]
		[HttpPost()]
		public  void SetContact([FromBody] SetContactArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string identity = body.identity;
			TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContact contact = body.contact;
		    	_service.SetContact(credentials, identity, contact);
		        	}
	public class SetContactArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string identity { get; set; }
		public TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContact contact { get; set; }
	}

                /// <summary>
                /// Same credentials-plus-identity body as GetContact, but returns the contact's
                /// mail flow object from the service.
                /// </summary>
                [Route("GetContactMailFlow")]
		[HttpPost()]
		public  TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow  GetContactMailFlow([FromBody] GetContactMailFlowArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string identity = body.identity;
		    		return _service.GetContactMailFlow(credentials, identity);
		        	}
	public class GetContactMailFlowArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string identity { get; set; }
	}

		/// <summary>
		/// Credentials-only body, returning the service's list of retention policy tags.
		/// </summary>
		[Route("GetRetentionPolicyTags")]
		[HttpPost()]
		public  System.Collections.Generic.List<TalleRex.Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag>  GetRetentionPolicyTags([FromBody] TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials) {
		    		return _service.GetRetentionPolicyTags(credentials);
		        	}

		/// <summary>
		/// Single-tag read: the identity is forwarded unchanged and the service's tag is returned.
		/// </summary>
		[Route("GetRetentionPolicyTag")]
		[HttpPost()]
		public  TalleRex.Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag  GetRetentionPolicyTag([FromBody] GetRetentionPolicyTagArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string identity = body.identity;
		    		return _service.GetRetentionPolicyTag(credentials, identity);
		        	}
	public class GetRetentionPolicyTagArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string identity { get; set; }
	}

		/// <summary>
		/// Creation returns the service's ResultObject, whereas CreateRetentionPolicy further down
		/// is void.
		/// </summary>
		[Route("CreateRetentionPolicyTag")]
		[HttpPost()]
		public  TalleRex.Providers.Common.ResultObject  CreateRetentionPolicyTag([FromBody] CreateRetentionPolicyTagArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			TalleRex.Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag tag = body.tag;
		    		return _service.CreateRetentionPolicyTag(credentials, tag);
		        	}
	public class CreateRetentionPolicyTagArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public TalleRex.Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag tag { get; set; }
	}

		/// <summary>
		/// Same body shape as CreateRetentionPolicyTag. Any identity the update needs must be
		/// inside the tag object, since the args class has no separate identity field.
		/// </summary>
		[Route("UpdateRetentionPolicyTag")]
		[HttpPost()]
		public  TalleRex.Providers.Common.ResultObject  UpdateRetentionPolicyTag([FromBody] UpdateRetentionPolicyTagArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			TalleRex.Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag tag = body.tag;
		    		return _service.UpdateRetentionPolicyTag(credentials, tag);
		        	}
	public class UpdateRetentionPolicyTagArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public TalleRex.Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag tag { get; set; }
	}

		/// <summary>
		/// Void removal by identity string, mirroring RemoveContact.
		/// </summary>
		[Route("RemoveRetentionPolicyTag")]
		[HttpPost()]
		public  void RemoveRetentionPolicyTag([FromBody] RemoveRetentionPolicyTagArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string identity = body.identity;
		    	_service.RemoveRetentionPolicyTag(credentials, identity);
		        	}
	public class RemoveRetentionPolicyTagArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string identity { get; set; }
	}

		/// <summary>
		/// Credentials-only body, returning the service's list of retention policies.
		/// </summary>
		[Route("GetRetentionPolicies")]
		[HttpPost()]
		public  System.Collections.Generic.List<TalleRex.Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy>  GetRetentionPolicies([FromBody] TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials) {
		    		return _service.GetRetentionPolicies(credentials);
		        	}

		/// <summary>
		/// Single-policy read by identity, returning the service's object unchanged.
		/// </summary>
		[Route("GetRetentionPolicy")]
		[HttpPost()]
		public  TalleRex.Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy  GetRetentionPolicy([FromBody] GetRetentionPolicyArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			string identity = body.identity;
		    		return _service.GetRetentionPolicy(credentials, identity);
		        	}
	public class GetRetentionPolicyArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public string identity { get; set; }
	}

		/// <summary>
		/// Unlike CreateRetentionPolicyTag, this creation is void, so no result object reaches the
		/// caller. A body without the policy key passes null to the service.
		/// </summary>
		[Route("CreateRetentionPolicy")]
		[HttpPost()]
		public  void CreateRetentionPolicy([FromBody] CreateRetentionPolicyArgs body) {
			    		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials = body.credentials;
			TalleRex.Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy policy = body.policy;
		    	_service.CreateRetentionPolicy(credentials, policy);
		        	}
	public class CreateRetentionPolicyArgs {
		public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials { get; set; }
		public TalleRex.Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy policy { get; set; }
	}

    }
}
