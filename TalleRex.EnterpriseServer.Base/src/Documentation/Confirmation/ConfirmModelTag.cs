/*
 * Pairs one TagType label with a string value.
 */
using TalleRex.EnterpriseServer.Base.Documentation.Tags;

namespace TalleRex.EnterpriseServer.Base.Documentation.Confirmation;

public class ConfirmModelTag
{
	public TagType Label { get; set; }
	public string Value { get; set; }
}
