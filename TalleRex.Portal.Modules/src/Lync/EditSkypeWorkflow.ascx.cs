/*
 * Edits one response group workflow, or creates one when the request carries no name. On the first
 * request Page_Load fills the time zone, queue and holiday set lists, then either copies an
 * existing workflow into the controls or sets defaults; after that, postbacks keep the state in
 * view state, including the identity and the manager list. Save reads the controls back into a new
 * RgsWorkflow and sends it to the enterprise server; both save buttons go through it, and the exit
 * button redirects only when it succeeds. The member grid is changed only through the Members
 * property, which rebinds the grid on each assignment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using System.IO;
using TalleRex.Providers;
using TalleRex.Providers.HostedSolution;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Lync.UserControls;
using TalleRex.Portal.UserControls;
using TalleRex.Portal.SkinControls;

namespace TalleRex.Portal.Lync
{
    public partial class EditSkypeWorkflow : TalleRexModuleBase
    {
        /// <summary>
        /// Kept in view state so it survives postbacks. It is set when an existing workflow is
        /// loaded, and for a new one stays null until its first save. Save sends it as the workflow
        /// identity.
        /// </summary>
        private string IdentityName
        {
            get { return (string)(ViewState["IdentityName"]); }
            set { ViewState["IdentityName"] = value; }
        }

        /// <summary>
        /// Manager list kept in view state. When none is stored, the getter hands back a new empty
        /// list without storing it, so callers change the list and assign it back. The setter saves
        /// it, rebinds gvMembers and refreshes the update panel so the grid shows the change.
        /// </summary>
        List<LyncUser> Members
        {
            get
            {
                List<LyncUser> us = (ViewState["Members"] as List<LyncUser>);

                if (us == null)
                {
                    us = new List<LyncUser>();
                }

                return us;
            }
            set
            {
                ViewState["Members"] = value;
                gvMembers.DataSource = value;
                gvMembers.DataBind();
                EditUpdatePanel.Update();
            }
        }

        /// <summary>
        /// Binds the item's holiday sets to the checkbox list and shows the no-sets notice when the
        /// service returns null or an empty array. Errors are reported here and not rethrown, so
        /// Page_Load goes on to load the workflow. Page_Load calls this before it ticks the
        /// workflow's sets, because ticking finds items by value.
        /// </summary>
        void BindHolidaySets()
        {
            try
            {
                RgsHolidaySet[] holidays = ES.Services.Lync.GetRgsHolidaySets(PanelRequest.ItemID);

                chkHolidaySet.DataSource = holidays;
                chkHolidaySet.DataBind();

                locNoHolidaySets.Visible = (holidays == null || holidays.Length == 0);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("GET_LYNC_RGSHOLIDAYSETS", ex);
            }
        }

        /// <summary>
        /// Copies one time range into a day's open and close boxes and ticks that day. A null range
        /// leaves the controls as they were, so in edit mode a day is ticked when either of its two
        /// ranges exists; both ranges of a day share one checkbox.
        /// </summary>
        protected void SetBusinessHoursTime(RgsTimeRange tr, CheckBox chk, TextBox open, TextBox close)
        {
            if (tr == null) return;

            if (chk != null)
            {
                chk.Checked = true;
            }

            open.Text = tr.OpenTime;
            close.Text = tr.CloseTime;
        }

        /// <summary>
        /// Builds a time range from a day's boxes, or returns null when the day is unticked or its
        /// open time is blank. The close time is copied as typed and is not checked here. Example:
        /// Monday ticked with only the first pair filled gives a range for MondayHours1 and null
        /// for MondayHours2.
        /// </summary>
        protected RgsTimeRange GetBusinessHoursTime(CheckBox chk, TextBox open, TextBox close)
        {
            if (!chk.Checked)
            {
                return null;
            }

            if (String.IsNullOrEmpty(open.Text))
            {
                return null;
            }

            RgsTimeRange rt = new RgsTimeRange();

            rt.OpenTime = open.Text;
            rt.CloseTime = close.Text;

            return rt;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Controls are filled only on the first request, and postbacks keep their values
            // through view state. Running this again would add duplicate list items and overwrite
            // what the user typed.
            if (!IsPostBack)
            {
                try
                {
                    // TimeZones
                    foreach (TimeZoneInfo tzi in TimeZoneInfo.GetSystemTimeZones())
                    {
                        // The shown text is the zone's display name and the value is its Id, so
                        // the saved TimeZone is a system time zone Id.
                        ddlTimeZone.Items.Add(new ListItem(tzi.DisplayName, tzi.Id));
                    }

                    // execution queues
                    RgsQueue[] queues = ES.Services.Lync.GetRgsQueues(PanelRequest.ItemID);
                    // Each queue's name is both text and value, and Save sends the selected value
                    // as the default action's QueueName. A null array throws here, and the catch
                    // below reports it.
                    foreach (RgsQueue q in queues)
                    {

                        ddlDefaultActionQueue.Items.Add(new ListItem(q.Name, q.Name));
                    }

                    BindHolidaySets();

                    // A name in the request means edit mode; without one, the page sets defaults
                    // for a new workflow.
                    if (!String.IsNullOrEmpty(PanelRequest.Name))
                    {
                        RgsWorkflow rgs = ES.Services.Lync.GetRgsWorkflow(PanelRequest.ItemID, PanelRequest.Name);

                        // An unknown name throws, so the catch below shows the load error and the
                        // rest of the form is not filled.
                        if (rgs == null)
                        {
                            throw new Exception();
                        }

                        IdentityName = rgs.IdentityName;

                        litDisplayName.Text = rgs.Name;
                        txtName.Text = rgs.Name;                        
                        // Lower-casing before the replace means an upper-case SIP: prefix is
                        // stripped too. The field is locked in edit mode, and Save puts the sip:
                        // prefix back.
                        txtPrimaryUri.Text = rgs.PrimaryUri.ToLower().Replace("sip:", "");
                        txtPrimaryUri.Enabled = false;
                        // A missing line URI becomes an empty box. Save turns an empty box back
                        // into a null LineUri, and otherwise adds the tel: prefix.
                        txtLineUri.Text = (rgs.LineUri ?? "").ToLower().Replace("tel:", "");
                        txtDisplayNumber.Text = rgs.DisplayNumber;

                        chkActive.Checked = rgs.Active;
                        chkAnonymous.Checked = rgs.Anonymous;
                        chkEnabledForFederation.Checked = rgs.EnabledForFederation;

                        txtDescription.Text = rgs.Description;

                        // With no managers the unmanaged option is selected. Otherwise the grid is
                        // filled with users that carry only their SIP addresses, which is all Save
                        // reads back from them.
                        if (rgs.Managers == null || rgs.Managers.Count == 0)
                        {
                            chkUnManaged.Checked = true;
                        }
                        else
                        {
                            chkManaged.Checked = true;
                            Members = rgs.Managers.Select(sip => new LyncUser { SipAddress = sip }).ToList();
                        }

                        divAgents.Visible = chkManaged.Checked;

                        Utils.SelectListItem(ddlLanguage, rgs.Language);
                        Utils.SelectListItem(ddlTimeZone, rgs.TimeZone);

                        if (rgs.BusinessHours != null)
                        {
                            RgsHoursOfBusiness hb = rgs.BusinessHours;

                            SetBusinessHoursTime(hb.SundayHours1, chkSun, txtSunOpen1, txtSunClose1);
                            SetBusinessHoursTime(hb.MondayHours1, chkMon, txtMonOpen1, txtMonClose1);
                            SetBusinessHoursTime(hb.TuesdayHours1, chkTue, txtTueOpen1, txtTueClose1);
                            SetBusinessHoursTime(hb.WednesdayHours1, chkWed, txtWedOpen1, txtWedClose1);
                            SetBusinessHoursTime(hb.ThursdayHours1, chkThu, txtThuOpen1, txtThuClose1);
                            SetBusinessHoursTime(hb.FridayHours1, chkFri, txtFriOpen1, txtFriClose1);
                            SetBusinessHoursTime(hb.SaturdayHours1, chkSat, txtSatOpen1, txtSatClose1);

                            SetBusinessHoursTime(hb.SundayHours2, chkSun, txtSunOpen2, txtSunClose2);
                            SetBusinessHoursTime(hb.MondayHours2, chkMon, txtMonOpen2, txtMonClose2);
                            SetBusinessHoursTime(hb.TuesdayHours2, chkTue, txtTueOpen2, txtTueClose2);
                            SetBusinessHoursTime(hb.WednesdayHours2, chkWed, txtWedOpen2, txtWedClose2);
                            SetBusinessHoursTime(hb.ThursdayHours2, chkThu, txtThuOpen2, txtThuClose2);
                            SetBusinessHoursTime(hb.FridayHours2, chkFri, txtFriOpen2, txtFriClose2);
                            SetBusinessHoursTime(hb.SaturdayHours2, chkSat, txtSatOpen2, txtSatClose2);
                        }

                        // A null action gives a null prompt, which clears the prompt control.
                        WelcomeMessagePrompt.Prompt = rgs?.DefaultAction?.Prompt;

                        NonBusinessHoursPrompt.Prompt = rgs?.NonBusinessHoursAction?.Prompt;
                        if (rgs.NonBusinessHoursAction != null)
                        {
                            Utils.SelectListItem(ddlNonBusinessHoursAction, rgs.NonBusinessHoursAction.Action);
                            txtNonBusinessHoursActionUri.Text = rgs.NonBusinessHoursAction.Uri;
                        }

                        HolidaysPrompt.Prompt = rgs?.HolidayAction?.Prompt;
                        if (rgs.HolidayAction != null)
                        {
                            Utils.SelectListItem(ddlHolidaysAction, rgs.HolidayAction.Action);
                            txtHolidaysTimeoutActionUri.Text = rgs.HolidayAction.Uri;
                        }

                        // Ticks each holiday set whose IdentityName matches a checkbox value; sets
                        // missing from the bound list are passed over.
                        foreach (RgsHolidaySet hs in rgs.HolidaySetList)
                        {
                            ListItem li = chkHolidaySet.Items.FindByValue(hs.IdentityName);
                            if (li != null) li.Selected = true;
                        }

                        // The inner assignment ticks the default option when there is no custom
                        // file, and the file option gets the opposite value, so exactly one of the
                        // two is ticked.
                        chkMusicOnHoldFile.Checked = !(chkMusicOnHoldDefauld.Checked = (rgs.CustomMusicOnHoldFile == null));
                        MusicOnHoldFile.File = rgs.CustomMusicOnHoldFile;

                        // Index 0 is the queue choice and index 1 the question. Any stored action
                        // other than TransferToQuestion is shown as a queue transfer.
                        DefaultActionType.SelectedIndex = 0; // Queue
                        if (rgs.DefaultAction != null)
                        {
                            if (rgs.DefaultAction.Action == CallActionType.TransferToQuestion)
                            {
                                DefaultActionType.SelectedIndex = 1;
                                DefaultActionQuestion.Question = rgs.DefaultAction.Question;
                            }
                            else
                            {
                                DefaultActionType.SelectedIndex = 0;
                                Utils.SelectListItem(ddlDefaultActionQueue, rgs.DefaultAction.QueueName);
                            }
                        }

                    }
                    else
                    {
                        // Defaults for a new workflow: the managed option off, en-US, the server's
                        // standard time zone name, and every day ticked for the whole day in its
                        // first range.
                        chkManaged.Checked = false;
                        divAgents.Visible = chkManaged.Checked;

                        Utils.SelectListItem(ddlLanguage, "en-US");
                        Utils.SelectListItem(ddlTimeZone, TimeZone.CurrentTimeZone.StandardName);

                        // Worked case: 00:00:00 to 23:59:00 fills all seven first ranges and ticks
                        // each day. If the second-range boxes stay blank, a new workflow saved
                        // unchanged sends seven first-range hours and seven null second ranges.
                        RgsTimeRange tr = new RgsTimeRange();
                        tr.OpenTime = "00:00:00";
                        tr.CloseTime = "23:59:00";
                        SetBusinessHoursTime(tr, chkSun, txtSunOpen1, txtSunClose1);
                        SetBusinessHoursTime(tr, chkMon, txtMonOpen1, txtMonClose1);
                        SetBusinessHoursTime(tr, chkTue, txtTueOpen1, txtTueClose1);
                        SetBusinessHoursTime(tr, chkWed, txtWedOpen1, txtWedClose1);
                        SetBusinessHoursTime(tr, chkThu, txtThuOpen1, txtThuClose1);
                        SetBusinessHoursTime(tr, chkFri, txtFriOpen1, txtFriClose1);
                        SetBusinessHoursTime(tr, chkSat, txtSatOpen1, txtSatClose1);

                        WelcomeMessagePrompt.Prompt = null;
                        NonBusinessHoursPrompt.Prompt = null;
                        HolidaysPrompt.Prompt = null;

                        // Same pattern as for an existing workflow: the default option is ticked
                        // and the file option is cleared.
                        chkMusicOnHoldFile.Checked = !(chkMusicOnHoldDefauld.Checked = true);
                        MusicOnHoldFile.File = null;

                        DefaultActionType.SelectedIndex = 0; // Queue
                        DefaultActionQuestion.Question = null;

                    }
                    // Runs after both branches so the queue list or the question control matches
                    // the selected default action type.
                    OnChangeDefaultActionType();
                }
                catch (Exception ex)
                {
                    messageBox.ShowErrorMessage("GET_LYNC_RGSWORKFLOW", ex);
                }
                             
            }

            // Registered outside the first-load block so the clock picker script is included in
            // postback responses as well.
            Page.ClientScript.RegisterClientScriptInclude("clockpicker", ResolveUrl("~/Scripts/plugin/clockpicker/clockpicker.min.js"));
        }

        /// <summary>
        /// Returns false without calling the service when page validation fails. Otherwise it
        /// builds a whole new workflow from the controls, so every field on the form is sent on
        /// each save. It returns the service result, or false when anything throws.
        /// </summary>
        protected bool Save()
        {
            if (!Page.IsValid)
            {
                return false;
            }

            bool saveResult = false;

            try
            {
                RgsWorkflow rgs = new RgsWorkflow();

                rgs.IdentityName = IdentityName;                

                rgs.Name = txtName.Text;
                rgs.Description = txtDescription.Text;
                // The prefixes removed at load are put back: sip: every time, tel: only when a
                // line number was entered.
                rgs.PrimaryUri = "sip:" + txtPrimaryUri.Text;
                rgs.LineUri = string.IsNullOrEmpty(txtLineUri.Text) ? null : "tel:" + txtLineUri.Text;
                rgs.DisplayNumber = txtDisplayNumber.Text;

                rgs.Active = chkActive.Checked;
                rgs.Anonymous = chkAnonymous.Checked;
                rgs.EnabledForFederation = chkEnabledForFederation.Checked;

                rgs.Language = ddlLanguage.SelectedValue;
                rgs.TimeZone = ddlTimeZone.SelectedValue;

                // Managers are the SIP addresses of the rows in the member grid, or an empty list
                // when there are none.
                rgs.Managers = Members.Select(m => m.SipAddress).ToList();

                RgsHoursOfBusiness hob = new RgsHoursOfBusiness();

                // Each of the fourteen ranges is null when its day is unticked or its open time is
                // blank.
                hob.SundayHours1 = GetBusinessHoursTime(chkSun, txtSunOpen1, txtSunClose1);
                hob.MondayHours1 = GetBusinessHoursTime(chkMon, txtMonOpen1, txtMonClose1);
                hob.TuesdayHours1 = GetBusinessHoursTime(chkTue, txtTueOpen1, txtTueClose1);
                hob.WednesdayHours1 = GetBusinessHoursTime(chkWed, txtWedOpen1, txtWedClose1);
                hob.ThursdayHours1 = GetBusinessHoursTime(chkThu, txtThuOpen1, txtThuClose1);
                hob.FridayHours1 = GetBusinessHoursTime(chkFri, txtFriOpen1, txtFriClose1);
                hob.SaturdayHours1 = GetBusinessHoursTime(chkSat, txtSatOpen1, txtSatClose1);

                hob.SundayHours2 = GetBusinessHoursTime(chkSun, txtSunOpen2, txtSunClose2);
                hob.MondayHours2 = GetBusinessHoursTime(chkMon, txtMonOpen2, txtMonClose2);
                hob.TuesdayHours2 = GetBusinessHoursTime(chkTue, txtTueOpen2, txtTueClose2);
                hob.WednesdayHours2 = GetBusinessHoursTime(chkWed, txtWedOpen2, txtWedClose2);
                hob.ThursdayHours2 = GetBusinessHoursTime(chkThu, txtThuOpen2, txtThuClose2);
                hob.FridayHours2 = GetBusinessHoursTime(chkFri, txtFriOpen2, txtFriClose2);
                hob.SaturdayHours2 = GetBusinessHoursTime(chkSat, txtSatOpen2, txtSatClose2);

                rgs.BusinessHours = hob;

                // The default action is sent on every save; its Action and target are set further
                // down from the default action type.
                rgs.DefaultAction = new RgsCallAction();
                rgs.DefaultAction.Prompt = WelcomeMessagePrompt.Prompt;


                // Non-business-hours and holiday actions are sent only when their prompt is
                // non-null. The dropdown value must parse as a CallActionType; otherwise
                // Enum.Parse throws and the catch reports the save error.
                if (NonBusinessHoursPrompt.Prompt != null)
                {
                    rgs.NonBusinessHoursAction = new RgsCallAction();
                    rgs.NonBusinessHoursAction.Prompt = NonBusinessHoursPrompt.Prompt;
                    rgs.NonBusinessHoursAction.Action = (CallActionType)Enum.Parse(typeof(CallActionType), ddlNonBusinessHoursAction.SelectedValue);
                    rgs.NonBusinessHoursAction.Uri = txtNonBusinessHoursActionUri.Text;
                }

                if (HolidaysPrompt.Prompt != null)
                {
                    rgs.HolidayAction = new RgsCallAction();
                    rgs.HolidayAction.Prompt = HolidaysPrompt.Prompt;
                    rgs.HolidayAction.Action = (CallActionType)Enum.Parse(typeof(CallActionType), ddlHolidaysAction.SelectedValue);
                    rgs.HolidayAction.Uri = txtHolidaysTimeoutActionUri.Text;
                }

                // Only ticked sets are sent, each with the checkbox value as IdentityName and its
                // text as Name.
                rgs.HolidaySetList = new List<RgsHolidaySet>();
                foreach (ListItem li in chkHolidaySet.Items)
                {
                    if (li.Selected)
                    {
                        RgsHolidaySet hs = new RgsHolidaySet();
                        hs.IdentityName = li.Value;
                        hs.Name = li.Text;

                        rgs.HolidaySetList.Add(hs);
                    }
                }

                // The custom file is sent only when the file option is ticked; with the default
                // option it stays unset.
                if (chkMusicOnHoldFile.Checked)
                {
                    rgs.CustomMusicOnHoldFile = MusicOnHoldFile.File;
                }

                // Index 0 sends a queue transfer to the selected queue name; any other index sends
                // the question from the question control.
                if (DefaultActionType.SelectedIndex == 0) // Queue
                {
                    rgs.DefaultAction.Action = CallActionType.TransferToQueue;
                    rgs.DefaultAction.QueueName = ddlDefaultActionQueue.SelectedValue;
                }
                else // Question
                {
                    rgs.DefaultAction.Action = CallActionType.TransferToQuestion;
                    rgs.DefaultAction.Question = DefaultActionQuestion.Question;
                }

                saveResult = ES.Services.Lync.SetRgsWorkflow(PanelRequest.ItemID, rgs);

                if (saveResult)
                {
                    // Later saves from this page send the kept identity, or this name after a
                    // new workflow is first saved. The primary URI is locked, as in edit mode.
                    if (IdentityName == null) IdentityName = rgs.Name;
                    txtPrimaryUri.Enabled = false;
                    messageBox.ShowSuccessMessage("UPDATE_LYNC_RGSWORKFLOW");
                }
                else
                {
                    messageBox.ShowErrorMessage("UPDATE_LYNC_RGSWORKFLOW");
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("UPDATE_LYNC_RGSWORKFLOW", ex);
                saveResult = false;
            }
            return saveResult;
        }

        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            Save();
        }

        protected void ButtonSaveExit_Click(object sender, EventArgs e)
        {
            // Redirects to the workflow list for this item and space only after a successful save,
            // so a failed save keeps the page open with its error message.
            if (Save()) Response.Redirect(PortalUtils.EditUrl("ItemID", PanelRequest.ItemID.ToString(), "skype_workflows", new string[] { "SpaceID=" + PanelSecurity.PackageId.ToString() }));
        }

        protected void btnAddMember_Click(object sender, EventArgs e)
        {
            LyncUserSelector.ShowModal();
        }

        /// <summary>
        /// Fetches the chosen account's settings and appends them to the member list. Choosing the
        /// same user twice gives two rows.
        /// </summary>
        protected void LyncUserSelector_Selected(object sender, EventArgs e)
        {
            List<LyncUser> ms = Members;
            LyncUser m = ES.Services.Lync.GetLyncUserGeneralSettings(PanelRequest.ItemID, LyncUserSelector.AccountId);
            ms.Add(m);
            Members = ms;
        }

        Hashtable checkedId = new Hashtable();

        public bool CheckedId(string id)
        {
            return checkedId.ContainsKey(id);
        }

        protected void btnDeleteMember_Click(object sender, EventArgs e)
        {
            checkedId = new Hashtable();

            List<LyncUser> ms = Members;

            // Walks the rows from last to first so that RemoveAt does not shift rows still to be
            // checked. This relies on row i showing list entry i, as the Members setter binds them
            // in order. Example: with rows 0 to 2 and rows 0 and 2 ticked, index 2 is removed
            // first, then 0, leaving the old row 1.
            for (int i = gvMembers.Rows.Count - 1; i >= 0; i--)
            {
                CheckBox Check = new CheckBox();
                Check = (CheckBox)gvMembers.Rows[i].FindControl("chkSelect");
                if (Check.Checked)
                {
                    ms.RemoveAt(i);
                }
            }
            Members = ms;
        }

        protected void chkManaged_CheckedChanged(object sender, EventArgs e)
        {
            divAgents.Visible = chkManaged.Checked;
        }

        /// <summary>
        /// Shows the queue dropdown for index 0 and the question control for any other index, so
        /// only one of the two is visible.
        /// </summary>
        protected void OnChangeDefaultActionType()
        {
            DefaultActionQuestion.Visible = !(ddlDefaultActionQueue.Visible = (DefaultActionType.SelectedIndex == 0));
        }

        protected void DefaultActionType_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnChangeDefaultActionType();
        }
 
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }
    }
}
