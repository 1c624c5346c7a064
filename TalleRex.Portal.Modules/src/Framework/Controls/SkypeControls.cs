using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Providers.Base.HostedSolution.Skype;

namespace TalleRex.Portal.Lync.UserControls
{
    /// <summary>
    /// An audio file of a response group (music on hold, a recorded prompt): the file the user uploads, else the one
    /// set before (kept across postbacks); null when there is none.
    /// </summary>
    public class SkypeRgsAudioFile : UserControl
    {
        private readonly System.Web.UI.WebControls.FileUpload _upload = new System.Web.UI.WebControls.FileUpload { ID = "fileUpload" };
        private readonly Label _current = new Label { ID = "lblFileName" };

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Controls.Add(_current);
            Controls.Add(_upload);
        }

        public RgsAudioFile File
        {
            get
            {
                EnsureChildControls();
                if (_upload.HasFile)
                    return new RgsAudioFile { FileName = _upload.FileName, Content = _upload.FileBytes };
                return (RgsAudioFile)ViewState["File"];
            }
            set
            {
                EnsureChildControls();
                ViewState["File"] = value;
                _current.Text = value?.FileName ?? "";
            }
        }
    }

    /// <summary>
    /// A prompt of a response group: text read to the caller and/or an audio file; null when both are empty.
    /// </summary>
    public class SkypeRgsPrompt : UserControl
    {
        private readonly TextBox _text = new TextBox { ID = "txtTextToSpeech", CssClass = "form-control", TextMode = TextBoxMode.MultiLine };
        private readonly SkypeRgsAudioFile _audio = new SkypeRgsAudioFile { ID = "audioFile" };

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Controls.Add(_text);
            Controls.Add(_audio);
        }

        public RgsPrompt Prompt
        {
            get
            {
                EnsureChildControls();
                var text = _text.Text.Trim();
                var audio = _audio.File;
                if (text.Length == 0 && audio == null) return null;
                return new RgsPrompt { TextToSpeechPrompt = text.Length == 0 ? null : text, AudioFilePrompt = audio };
            }
            set
            {
                EnsureChildControls();
                _text.Text = value?.TextToSpeechPrompt ?? "";
                _audio.File = value?.AudioFilePrompt;
            }
        }
    }

    /// <summary>
    /// The question a response group asks the caller: its prompt is edited here; its name, answers and the
    /// invalid/no answer prompts are kept as set.
    /// </summary>
    public class SkypeRgsQuestion : UserControl
    {
        private readonly SkypeRgsPrompt _prompt = new SkypeRgsPrompt { ID = "questionPrompt" };

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Controls.Add(_prompt);
        }

        public RgsQuestion Question
        {
            get
            {
                EnsureChildControls();
                var prompt = _prompt.Prompt;
                var question = (RgsQuestion)ViewState["Question"];
                if (question == null && prompt == null) return null;
                question = question ?? new RgsQuestion();
                question.Prompt = prompt;
                return question;
            }
            set
            {
                EnsureChildControls();
                ViewState["Question"] = value;
                _prompt.Prompt = value?.Prompt;
            }
        }
    }

    /// <summary>
    /// Picks a Lync user of the organization in PanelRequest.ItemID: ShowModal shows the list, the Select button
    /// raises Selected with AccountId set.
    /// </summary>
    public class LyncUserSelector : TalleRexControlBase
    {
        private readonly Panel _modal = new Panel { ID = "pnlSelectUser", Visible = false };
        private readonly DropDownList _users = new DropDownList { ID = "ddlUsers", CssClass = "form-control" };
        private readonly Button _select = new Button { ID = "btnSelect", Text = "Select", CssClass = "btn btn-primary", CausesValidation = false };

        public event EventHandler Selected;

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            _select.Click += (s, e) =>
            {
                _modal.Visible = false;
                Selected?.Invoke(this, EventArgs.Empty);
            };
            _modal.Controls.Add(_users);
            _modal.Controls.Add(_select);
            Controls.Add(_modal);
        }

        public int AccountId
        {
            get
            {
                EnsureChildControls();
                int id;
                return int.TryParse(_users.SelectedValue, out id) ? id : 0;
            }
        }

        public void ShowModal()
        {
            EnsureChildControls();
            _users.Items.Clear();
            var page = ES.Services.Lync.GetLyncUsersPaged(PanelRequest.ItemID, "DisplayName", "ASC", 0, int.MaxValue);
            foreach (var user in page?.Value?.PageUsers ?? new TalleRex.Providers.HostedSolution.LyncUser[0])
                _users.Items.Add(new ListItem(user.DisplayName + " (" + user.SipAddress + ")", user.AccountID.ToString()));
            _modal.Visible = true;
        }
    }
}
