// Stand-in for the host's editor dialog base (SBControl.SBEditorForm), which can't be had here: a
// form with a caption strip (image and text) painted at the top and a button bar (OK, Apply, Cancel,
// Close) kept at the bottom. Both live in the form's Padding, so docked content fills the rest
// whatever its child order.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SBControl
{
    public class SBEditorForm : Form
    {
        protected const int CaptionHeight = 32;
        const int BarHeight = 40;

        readonly FlowLayoutPanel buttonBar = new FlowLayoutPanel();
        readonly Button okButton, applyButton, cancelButton, closeBarButton;
        bool showOK, showApply, showCancel, showClose, enableApply = true;
        Image captionImage;
        string captionImageText = "";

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

        // A modal form closes by itself once DialogResult is set; a modeless one needs Close.
        void CloseIfModeless()
        {
            if (!Modal && DialogResult != DialogResult.None)
                Close();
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
