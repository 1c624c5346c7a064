// The Skype module base (namespace TalleRex.Portal.Lync) names the helper that the organization menu uses.
global using SkypeHelper = TalleRex.Portal.Code.Helpers.SkypeHelper;
