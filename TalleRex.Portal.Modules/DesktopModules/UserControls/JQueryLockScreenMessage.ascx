<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.UserControls.JQueryLockScreenMessage" %>
<div class="lock-screen-message" style="display: none"></div>
<script type="text/javascript">
    // A long-running button's click shows its message until the page answers; the result lets its post-back go on.
    function ShowProgressDialog(message) {
        $('.lock-screen-message').text(message).show();
        return true;
    }
    function LockScreen() { return ShowProgressDialog(''); }
</script>
<div id="divUpdatePanelScript" runat="server"><script type="text/javascript">
    // An update panel's post-back: the message goes when its answer arrives.
    function ShowProgressDialogUpdatePanel(message) {
        ShowProgressDialog(message);
        Sys.WebForms.PageRequestManager.getInstance().add_endRequest(function () { $('.lock-screen-message').hide(); });
    }
</script></div>
