/*
 * Wraps remote operations for contact mail flow, retention policy tags, retention policies and
 * transport configuration as awaitable calls. Each method packs its arguments into an object array
 * and passes it, with an operation name, to InvokeTaskAsync from the ServiceProxy base. It then
 * either casts the first element of the awaited result array or discards the result. The methods
 * share no state of their own and need no call order.
 */
namespace TalleRex.EnterpriseServer
{
	using System;
	using System.Net.Sockets;
	using System.Threading.Tasks;
	using System.Web.Services;
	using TalleRex.Core.Web;
	using System.Xml.Serialization;
	using TalleRex.Providers.ExchangeOnlineServices.Contacts;
	using TalleRex.Providers.ExchangeOnlineServices;
	using TalleRex.Providers.ExchangeOnlineServices.Retentions;
	using TalleRex.Providers.Common;
	using TalleRex.Providers.ExchangeOnlineServices.Journaling;

	public partial class esExchangeOnline : TalleRex.Core.Web.ServiceProxy, IesExchangeOnlineContract
	{
		#region Web Services Methods

		// Contacts

		public async Task<ExchangeOnlineContactMailFlow> GetContactMailFlowAsync(int itemId, string identity)
		{
			// The array is positional, so this element order decides which value sits in each slot
			// of the call; swapping itemId and identity would send each in the other's place.
			object[] paramsArr = new object[] {
				itemId,
				identity
			};

			// InvokeTaskAsync is cast to Task<object[]>, so if it returns any other object type
			// the cast throws InvalidCastException before anything is awaited.
			object[] results = await ((Task<object[]>)this.InvokeTaskAsync("GetContactMailFlow", paramsArr));
			// Only the first element is read; if it holds a value of another type, this cast
			// throws InvalidCastException.
			return (ExchangeOnlineContactMailFlow)results[0];
		}

		public async Task SetContactMailFlowAsync(int itemId, string identity, ExchangeOnlineContactMailFlow flow)
		{
			object[] paramsArr = new object[] {
				itemId,
				identity,
				flow
			};

			// The result array is awaited but not read, so only a failure from the awaited task
			// reaches the caller.
			await ((Task<object[]>)this.InvokeTaskAsync("SetContactMailFlow", paramsArr));
		}

        // Retention Policy Tags 

        public async Task<ExchangeOnlineRetentionPolicyTagsPaged> GetRetentionPolicyTagsAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			// The filter, sort and paging values go through unchecked; startRow 20 with
			// maximumRows 10 lands as the fifth and sixth elements, as given.
			object[] paramsArr = new object[] {
				itemId,
				filterColumn,
				filterValue,
				sortColumn,
				startRow,
				maximumRows
			};
			
			object[] results = await ((Task<object[]>)this.InvokeTaskAsync("GetRetentionPolicyTags", paramsArr));
			// The paged result arrives as one object in the first slot rather than spread over the
			// array.
			return (ExchangeOnlineRetentionPolicyTagsPaged)results[0];
        }

        public async Task<ExchangeOnlineRetentionPolicyTag> GetRetentionPolicyTagAsync(int itemId, string identity)
		{
            object[] paramsArr = new object[] {
				itemId, 
				identity
			};

            object[] results = await ((Task<object[]>)this.InvokeTaskAsync("GetRetentionPolicyTag", paramsArr));
            return (ExchangeOnlineRetentionPolicyTag)results[0];
        }

        public async Task<ResultObject> CreateRetentionPolicyTagAsync(int itemId, ExchangeOnlineRetentionPolicyTag tag)
		{
			object[] paramsArr = new object[] {
				itemId, 
				tag
			};

			// The ResultObject is handed back as received, so callers must inspect it themselves;
			// this method adds no check.
			object[] results = await ((Task<object[]>)this.InvokeTaskAsync("CreateRetentionPolicyTag", paramsArr));
			return (ResultObject)results[0];
        }

        public async Task<ResultObject> UpdateRetentionPolicyTagAsync(int itemId, ExchangeOnlineRetentionPolicyTag tag)
		{
			object[] paramsArr = new object[] {
				itemId, 
				tag
			};

			object[] results = await ((Task<object[]>)this.InvokeTaskAsync("UpdateRetentionPolicyTag", paramsArr));
			return (ResultObject)results[0];
        }

        public async Task RemoveRetentionPolicyTagAsync(int itemId, string identity)
		{
			object[] paramsArr = new object[] {
				itemId, 
				identity
			};

			// Removal returns nothing to the caller, unlike the tag create and update calls, which
			// return a ResultObject.
			await ((Task<object[]>)this.InvokeTaskAsync("RemoveRetentionPolicyTag", paramsArr));
        }

        // Retention Policies
        public async Task<ExchangeOnlineRetentionPoliciesPaged> GetRetentionPoliciesAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			// Same six-slot layout as the tag query, so both paged calls take their filter, sort
			// and paging arguments in one order.
			object[] paramsArr = new object[] {
				itemId,
				filterColumn,
				filterValue,
				sortColumn,
				startRow,
				maximumRows
			};
			object[] results = await ((Task<object[]>)this.InvokeTaskAsync("GetRetentionPolicies", paramsArr));
			return (ExchangeOnlineRetentionPoliciesPaged)results[0];
        }

        public async Task<ExchangeOnlineRetentionPolicy> GetRetentionPolicyAsync(int itemId, string identity)
		{
			object[] paramsArr = new object[] { itemId, identity };
			object[] results = await ((Task<object[]>)this.InvokeTaskAsync("GetRetentionPolicy", paramsArr));
			return (ExchangeOnlineRetentionPolicy)results[0];
        }

        /// <summary>
        /// Unlike the tag create and update calls, the policy create, update and remove calls
        /// return no ResultObject, so a caller learns of failure only if the awaited call throws.
        /// </summary>
        public async Task CreateRetentionPolicyAsync(int itemId, ExchangeOnlineRetentionPolicy policy)
		{
			object[] paramsArr = new object[] { itemId, policy };
			await ((Task<object[]>)this.InvokeTaskAsync("CreateRetentionPolicy", paramsArr));
        }

        public async Task UpdateRetentionPolicyAsync(int itemId, ExchangeOnlineRetentionPolicy policy)
		{
			object[] paramsArr = new object[] { itemId, policy };
			await ((Task<object[]>)this.InvokeTaskAsync("UpdateRetentionPolicy", paramsArr));
        }

        public async Task RemoveRetentionPolicyAsync(int itemId, string identity)
		{
			object[] paramsArr = new object[] { itemId, identity };
			await ((Task<object[]>)this.InvokeTaskAsync("RemoveRetentionPolicy", paramsArr));
        }


		// Journaling

        public async Task<ExchangeOnlineTransportConfig> GetTransportConfigAsync(int itemId)
		{
			// The array still holds a single element here, since the operation takes only itemId.
			object[] paramsArr = new object[] { itemId };
			object[] results = await ((Task<object[]>)this.InvokeTaskAsync("GetTransportConfig", paramsArr));
			return (ExchangeOnlineTransportConfig)results[0];
        }

		#endregion
	}
}
