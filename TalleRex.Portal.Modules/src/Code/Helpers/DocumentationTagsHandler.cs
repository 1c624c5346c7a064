/*
 * HTTP handler that returns, as JSON, the tags attached to one linked item. It reads the item id
 * and type from the request and fetches the tagged items from the enterprise server service. Each
 * item is mapped to a TagModel with a lower-cased type name, and the serialized list is written to
 * the response. Any failure is written as a serialized error result instead.
 */
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.WebPortal;
using System;
using System.Linq;
using System.Web;
using System.Web.SessionState;

namespace TalleRex.Portal.Code.Helpers
{
    public class DocumentationTagsHandler : IHttpHandler, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            var serializedResult = "";

            var js = new System.Web.Script.Serialization.JavaScriptSerializer();

            try
            {
                // Read from Params, so the id may come from the query string or a posted form. A
                // missing value converts to 0, and non-numeric text throws and ends in the error
                // result.
                var linkedItemId = Convert.ToInt32(context.Request.Params["linkedItemId"]);

                LinkedItemType linkedItemType;
                // Read from the query string only. An unknown or missing name leaves the enum at
                // its default value.
                Enum.TryParse(context.Request.QueryString["linkedItemType"], out linkedItemType);

                var tags = ES.Services.TaggedItems.GetTaggedItemsByLinkedItemIdAndLinkedItemType(linkedItemId, linkedItemType)
                    .Select(taggedItem =>
                    {
                        return new TagModel
                        {
                            Id = taggedItem.Id,
                            Name = taggedItem.TagTypeName ?? string.Empty,
                            Type = taggedItem.TagType.ToString().ToLower()
                        };
                    })
                .ToList();

                serializedResult = js.Serialize(tags);
            }
            catch (Exception)
            {
                // Failures are still serialized into a body, with a generic error text, so the
                // client always receives a result.
                serializedResult = js.Serialize(new Result<string>("Unable to load tags."));
            }

            context.Response.ContentType = "text/plain";
            context.Response.Write(serializedResult);
        }

        /// <summary>
        /// The handler keeps no instance state and holds per-request values in locals, so one
        /// instance can serve many requests.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// The shape of each JSON entry the handler writes: the tagged item id, the tag name, with null
    /// turned into empty, and the lower-cased tag type.
    /// </summary>
    internal class TagModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
