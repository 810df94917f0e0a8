// Stand-in for the host's tool window base (Yukar.Tool.Controls.EditorForm), which can't be had
// here: the SBEditorForm dialog plus minimize / maximize buttons left of its close button on the
// caption strip, and a HaveChangedItem query asked before the close button discards edits.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Yukar.Tool.Controls
{
    public class EditorForm : SBControl.SBEditorForm
    {
        // Made by field initializers: the base constructor already lays the form out.
        protected Button maximizeButton = NewCaptionButton("□");
        protected Button minimizeButton = NewCaptionButton("_");

        /// <summary>Asked by the close button: true when there are unsaved changes.</summary>
        public event Func<bool> HaveChangedItem;

        public EditorForm()
        {
            // The tool's changes outside its panels turn Apply on through HaveChangedItem.
            var poll = new Timer { Interval = 500, Enabled = true };
            poll.Tick += (s, e) =>
            {
                if (ShowApplyButton && !EnableApplyButton && HaveChangedItem != null && HaveChangedItem())
                    EnableApplyButton = true;
            };
            Disposed += (s, e) => poll.Dispose();
            minimizeButton.Click += (s, e) => WindowState = FormWindowState.Minimized;
            maximizeButton.Click += (s, e) => WindowState = WindowState == FormWindowState.Maximized ? FormWindowState.Normal : FormWindowState.Maximized;
            foreach (var b in new[] { minimizeButton, maximizeButton })
            {
                Controls.Add(b);
                b.BringToFront();
            }
        }

        public override void CloseButton_ClickedHandler(object sender, MouseEventArgs e)
        {
            if (HaveChangedItem != null && HaveChangedItem()
                && MessageBox.Show(this, "Discard the changes?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            base.CloseButton_ClickedHandler(sender, e);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            minimizeButton.Visible = MinimizeBox;
            maximizeButton.Visible = MaximizeBox;
            int x = closeButton.Left;
            foreach (var b in new[] { maximizeButton, minimizeButton })
            {
                if ((b == maximizeButton && !MaximizeBox) || (b == minimizeButton && !MinimizeBox))
                    continue;
                x -= b.Width + 2;
                b.Location = new Point(x, (CaptionHeight - b.Height) / 2);
            }
        }
    }
}
