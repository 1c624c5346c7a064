/*
 * Extends TeamChannelDocument with an id and a tag array that starts empty, not null; the type is
 * marked Serializable.
 */
using System;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments;

namespace TalleRex.EnterpriseServer.Base.Documentation.Documents;

[Serializable]
public class TeamChannelDocumentExt : TeamChannelDocument
{
    public int Id { get; set; }
    public TaggedItem[] Tags { get; set; } = [];
}
