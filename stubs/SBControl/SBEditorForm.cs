// Stand-in for the host's editor dialog base (SBControl.SBEditorForm), which can't be had here: a
// form with a caption strip (image, text and the window's close button) at the top and a button bar
// (OK, Apply, Cancel, Close) kept at the bottom. Both live in the form's Padding, so docked content
// fills the rest whatever its child order. A modal one closes as on .NET (see DialogResult).
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SBControl
{
    public class SBEditorForm : Form
    {
        protected const int CaptionHeight = 32;
        const int BarHeight = 40;
        const int WM_CLOSE = 0x0010;

        // The window's close button, at the right of the caption strip. A field initializer, as
        // derived forms' designers set it up.
        protected Button closeButton = NewCaptionButton("×");

        readonly FlowLayoutPanel buttonBar = new FlowLayoutPanel();
        readonly Button okButton, applyButton, cancelButton, closeBarButton;
        bool showOK, showApply, showCancel, showClose, enableApply = true;
        Image captionImage;
        string captionImageText = "";
        DialogResult? pendingResult;
        bool closeCalled, inClosing;

        public event EventHandler OnOK;
        public event EventHandler OnApply;
        public event EventHandler OnCancel;

        public SBEditorForm()
        {
            buttonBar.FlowDirection = FlowDirection.RightToLeft;
            buttonBar.Padding = new Padding(4, 5, 4, 0);
            // Added right to left: Close ends up rightmost, OK leftmost.
            closeBarButton = AddBarButton("Close", (s, e) => CloseButton_ClickedHandler(s, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
            cancelButton = AddBarButton("Cancel", (s, e) =>
            {
                DialogResult = DialogResult.Cancel;
                OnCancel?.Invoke(this, e);
                CloseIfModeless();
            });
            applyButton = AddBarButton("Apply", (s, e) => OnApply?.Invoke(this, e));
            okButton = AddBarButton("OK", (s, e) =>
            {
                OnOK?.Invoke(this, e);
                CloseIfModeless();
            });
            Controls.Add(buttonBar);
            closeButton.MouseClick += (s, e) => CloseButton_ClickedHandler(s, e);
            Controls.Add(closeButton);
            closeButton.BringToFront();
            Padding = new Padding(0, CaptionHeight, 0, BarHeight);
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        Button AddBarButton(string text, EventHandler click)
        {
            var b = new Button { Text = text, Size = new Size(88, 28), Visible = false };
            b.Click += click;
            buttonBar.Controls.Add(b);
            return b;
        }

        protected static Button NewCaptionButton(string text)
        {
            return new Button
            {
                Text = text, Size = new Size(28, 24), FlatStyle = FlatStyle.Flat, TabStop = false,
                ForeColor = SystemColors.ControlLightLight, BackColor = SystemColors.ControlDarkDark
            };
        }

        // On .NET a modal form closes once DialogResult is set and its handler has returned, with
        // CloseReason.None, while Close() or the close box gives UserClosing with DialogResult
        // already Cancel. Mono closes inside the setter and gives UserClosing with DialogResult None
        // for both, so the setter is held back to the message loop and WM_CLOSE is turned into a
        // Cancel result here. The host's dialogs rely on .NET's way.
        public new DialogResult DialogResult
        {
            get { return pendingResult ?? base.DialogResult; }
            set
            {
                if (!Modal || inClosing || value == DialogResult.None)
                {
                    pendingResult = null;
                    base.DialogResult = value;
                    return;
                }
                if (pendingResult == null)
                    BeginInvoke((Action)(() =>
                    {
                        if (pendingResult is DialogResult result)
                        {
                            pendingResult = null;
                            base.DialogResult = result;
                        }
                    }));
                pendingResult = value;
            }
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg != WM_CLOSE || !Modal)
            {
                base.WndProc(ref m);
                return;
            }
            var result = DialogResult == DialogResult.None ? DialogResult.Cancel : DialogResult;
            pendingResult = null;
            closeCalled = true;
            try { base.DialogResult = result; }
            finally { closeCalled = false; }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            var args = new FormClosingEventArgs(Modal && !closeCalled ? CloseReason.None : e.CloseReason, e.Cancel);
            inClosing = true;
            try { base.OnFormClosing(args); }
            finally { inClosing = false; }
            e.Cancel = args.Cancel;
        }

        // A modal form closes by itself once DialogResult is set; a modeless one needs Close.
        void CloseIfModeless()
        {
            if (!Modal && DialogResult != DialogResult.None)
                Close();
        }

        // The bar comes after the content, which derived forms add later, in the focus order, so
        // the dialog opens with the focus in the editor and its keys (Space plays) press no button.
        protected override void OnLoad(EventArgs e)
        {
            buttonBar.TabIndex = Controls.Cast<Control>().Max(c => c.TabIndex) + 1;
            base.OnLoad(e);
        }

        public Image CaptionImage
        {
            get { return captionImage; }
            set { captionImage = value; Invalidate(); }
        }

        public string CaptionImageText
        {
            get { return captionImageText; }
            set { captionImageText = value ?? ""; Invalidate(); }
        }

        public bool ShowOKButton
        {
            get { return showOK; }
            set { showOK = okButton.Visible = value; }
        }

        public bool ShowApplyButton
        {
            get { return showApply; }
            set { showApply = applyButton.Visible = value; }
        }

        public bool ShowCancelButton
        {
            get { return showCancel; }
            set { showCancel = cancelButton.Visible = value; }
        }

        public bool ShowCloseButton
        {
            get { return showClose; }
            set { showClose = closeBarButton.Visible = value; }
        }

        public bool EnableApplyButton
        {
            get { return enableApply; }
            set { enableApply = applyButton.Enabled = value; }
        }

        /// <summary>Close button: closes the dialog as cancelled.</summary>
        public virtual void CloseButton_ClickedHandler(object sender, MouseEventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            buttonBar.SetBounds(0, ClientSize.Height - BarHeight, ClientSize.Width, BarHeight);
            closeButton.Location = new Point(ClientSize.Width - 2 - closeButton.Width, (CaptionHeight - closeButton.Height) / 2);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var strip = new Rectangle(0, 0, ClientSize.Width, CaptionHeight);
            e.Graphics.FillRectangle(SystemBrushes.ControlDarkDark, strip);
            int x = 6;
            if (captionImage != null)
            {
                int h = Math.Min(24, captionImage.Height), w = captionImage.Width * h / Math.Max(1, captionImage.Height);
                e.Graphics.DrawImage(captionImage, x, (CaptionHeight - h) / 2, w, h);
                x += w + 6;
            }
            TextRenderer.DrawText(e.Graphics, captionImageText, Font, new Rectangle(x, 0, strip.Width - x, CaptionHeight),
                SystemColors.ControlLightLight, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}
