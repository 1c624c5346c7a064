// The licence screen's common settings (Licensing.ascx) through `using TalleRex.EnterpriseServer;`, where an older copy
// stood; the one copy is in TalleRex.EnterpriseServer.Base.System.
global using LicenseCommonSettings = TalleRex.EnterpriseServer.Base.System.LicenseCommonSettings;
// The date picker the shopping cart's rows hold (Subscriptions_Cart's CalendarControl): the portal's CalendarJQueryUi.
global using CalendarControl = TalleRex.Portal.CalendarJQueryUi;
