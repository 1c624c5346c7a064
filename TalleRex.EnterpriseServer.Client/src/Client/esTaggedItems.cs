/*
 * Sends tagged-item operations to the enterprise server as POST requests built by the inherited
 * SendPostRequestAsync, each aimed at a route resolved by EnviromentHelper.GetUri. Every operation
 * comes in two forms that build the same payload for the same route: a blocking form that runs the
 * request through AsyncHelpers.RunSync, and a Task-returning form that awaits it. Both forms check
 * response.IsSuccess and throw the exception from response.GetException() when it is false. Read
 * operations then return response.Data to the caller as received.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esTaggedItems : ServiceProxy
    {
        /// <summary>
        /// Deletes by linked item alone, sending only LinkedItemId and LinkedItemType with no tag
        /// fields, unlike DeleteTaggedItems further down.
        /// </summary>
        public void DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemType)
        {
            // The payload is an anonymous object, so its property names decide the shape handed to
            // SendPostRequestAsync. Renaming one here and not in the async twin makes the two
            // forms send different payloads.
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esTaggedItems/DeleteTaggedItemsByLinkedItemIdAndLinkedItemType"),
                new
                {
                    LinkedItemId= linkedItemId,
                    LinkedItemType = linkedItemType
                    
                })
            );

            // A failed call ends the method with an exception instead of returning. Callers learn
            // of success only because no exception is raised.
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// The awaitable twin of the method above. It must keep the same route string and payload
        /// properties so both forms behave alike.
        /// </summary>
        public async Task DeleteTaggedItemsByLinkedItemIdAndLinkedItemTypeAsync(int linkedItemId, int linkedItemType)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esTaggedItems/DeleteTaggedItemsByLinkedItemIdAndLinkedItemType"),
                 new
                 {
                     LinkedItemId= linkedItemId, 
                     LinkedItemType = linkedItemType
                 });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// The enum-like arguments tagType and linkedItemType arrive here as plain ints and are
        /// sent as given. AddTaggedItemIfNotExists takes the same values as enum types instead.
        /// </summary>
        public void AddTaggedItem(int userId, int tagType, int tagTypeId, int linkedItemType, int linkedItemId, DateTime createdDate, string tagTypeName)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esTaggedItems/AddTaggedItem"),
                new
                {
                    UserId= userId,
                    TagType = tagType,
                    TagTypeId = tagTypeId,
                    LinkedItemType = linkedItemType,
                    LinkedItemId= linkedItemId, 
                    CreatedDate= createdDate,
                    TagTypeName = tagTypeName
               }
            ));

            // No data is read back, so a successful response gives the caller no identifier for
            // the added item.
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Mirrors AddTaggedItem field for field. For example, userId 5 and tagTypeName "x" are
        /// sent as UserId 5 and TagTypeName "x" in both forms.
        /// </summary>
        public async Task AddTaggedItemAsync(int userId, int tagType, int tagTypeId, int linkedItemType, int linkedItemId, DateTime createdDate, string tagTypeName)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esTaggedItems/AddTaggedItem"),
                new
                {
                    UserId = userId,
                    TagType = tagType,
                    TagTypeId = tagTypeId,
                    LinkedItemType = linkedItemType,
                    LinkedItemId = linkedItemId,
                    CreatedDate = createdDate,
                    TagTypeName = tagTypeName
                });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Unlike the delete by the same key, the linked item type here is the LinkedItemType enum
        /// rather than an int.
        /// </summary>
        public TaggedItem[] GetTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, LinkedItemType linkedItemType)
        {
            // The generic overload names TaggedItem[] as the type of response.Data and object as
            // the request body type, which lets the anonymous payload be passed.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TaggedItem[], object>(EnviromentHelper.GetUri("esTaggedItems/GetTaggedItemsByLinkedItemIdAndLinkedItemType"), new
            {
                LinkedItemId = linkedItemId,
                LinkedItemType = linkedItemType
            }));

            if (!response.IsSuccess)
                throw response.GetException();

            // The array is returned as received. The method does no filtering or null handling of
            // its own.
            return response.Data;
        }

        public async Task<TaggedItem[]> GetTaggedItemsByLinkedItemIdAndLinkedItemTypeAsync(int linkedItemId, LinkedItemType linkedItemType)
        {
            var response = await SendPostRequestAsync<TaggedItem[], object>(EnviromentHelper.GetUri("esTaggedItems/GetTaggedItemsByLinkedItemIdAndLinkedItemType"),
                new
                {
                    LinkedItemId = linkedItemId,
                    LinkedItemType = linkedItemType
                });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Sends the same seven fields as AddTaggedItem, but the route differs. Any duplicate check
        /// is left to whatever handles that route, since nothing here looks for existing items.
        /// </summary>
        public void AddTaggedItemIfNotExists(int userId, Base.Documentation.Tags.TagType tagType, int tagTypeId, Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId, DateTime createdDate, string tagTypeName)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esTaggedItems/AddTaggedItemIfNotExists"),
               new
               {
                   UserId = userId,
                   TagType = tagType,
                   TagTypeId = tagTypeId,
                   LinkedItemType = linkedItemType,
                   LinkedItemId = linkedItemId,
                   CreatedDate = createdDate,
                   TagTypeName = tagTypeName
               }
            ));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        public async Task AddTaggedItemIfNotExistsAsync(int userId, Base.Documentation.Tags.TagType tagType, int tagTypeId, Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId, DateTime createdDate, string tagTypeName)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esTaggedItems/AddTaggedItemIfNotExists"),
                new
                {
                    UserId = userId,
                    TagType = tagType,
                    TagTypeId = tagTypeId,
                    LinkedItemType = linkedItemType,
                    LinkedItemId = linkedItemId,
                    CreatedDate = createdDate,
                    TagTypeName = tagTypeName
                });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Narrower than DeleteTaggedItemsByLinkedItemIdAndLinkedItemType: the tag type and
        /// tagTypeId are sent as well, so the delete is keyed on both the tag and the linked item.
        /// </summary>
        public void DeleteTaggedItems(Base.Documentation.Tags.TagType tagType, int tagTypeId, Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esTaggedItems/DeleteTaggedItems"),
               new
               {
                   TagType = tagType,
                   TagTypeId = tagTypeId,
                   LinkedItemType = linkedItemType,
                   LinkedItemId = linkedItemId
               }
            ));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Keep the route and the four payload properties in step with the blocking
        /// DeleteTaggedItems.
        /// </summary>
        public async Task DeleteTaggedItemsAsync(Base.Documentation.Tags.TagType tagType, int tagTypeId, Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esTaggedItems/DeleteTaggedItems"),
                new
                {
                    TagType = tagType,
                    TagTypeId = tagTypeId,
                    LinkedItemType = linkedItemType,
                    LinkedItemId = linkedItemId
                });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Unlike the other calls, this one sends the bare userId as the request body. It is not
        /// wrapped in an object with a named property.
        /// </summary>
        public Base.Documentation.Tags.TagItemModel[] GetAncestorsPeersTags(int userId)
        {
            // The object type argument lets the int be boxed and sent directly. Response data is
            // typed as an array of TagItemModel.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.Documentation.Tags.TagItemModel[], object>(EnviromentHelper.GetUri("esTaggedItems/GetAncestorsPeersTags"), userId));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Same unwrapped userId body as the blocking form. Wrapping it in one form only would
        /// change what that form sends.
        /// </summary>
        public async Task<Base.Documentation.Tags.TagItemModel[]> GetAncestorsPeersTagsAsync(int userId)
        {
            var response = await SendPostRequestAsync<Base.Documentation.Tags.TagItemModel[], object>(EnviromentHelper.GetUri("esTaggedItems/GetAncestorsPeersTags"), userId);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }
    }
}
