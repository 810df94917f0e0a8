// Stand-in for the host editor's small popups (Yukar.Tool.Popup.TweenSelector, ProgressWindow),
// which can't be had here: an easing picker and a progress window.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Yukar.Tool.Popup
{
    // Lists the easing names (Util.EasingMethodNames); result = the chosen index.
    public class TweenSelector : Form
    {
        readonly ListBox list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };

        public int result
        {
            get { return list.SelectedIndex; }
            set { list.SelectedIndex = value >= 0 && value < list.Items.Count ? value : -1; }
        }

        public TweenSelector()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            ClientSize = new Size(160, 120);
            list.Items.AddRange(Util.EasingMethodNames.Split(Global.SEPARATOR_ITEM));
            var ok = new Button { DialogResult = DialogResult.OK, Size = Size.Empty };
            var cancel = new Button { DialogResult = DialogResult.Cancel, Size = Size.Empty };
            Controls.AddRange(new Control[] { list, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            list.Click += (s, e) => { if (list.SelectedIndex >= 0) DialogResult = DialogResult.OK; };
        }
    }

    public class ProgressWindow : Form
    {
        public enum ProgressSituation
        {
            DELETE_RESOURCE,
        }

        readonly Label label = new Label { Dock = DockStyle.Top, Height = 24 };
        readonly ProgressBar bar = new ProgressBar { Dock = DockStyle.Top };

        public ProgressWindow(ProgressSituation situation)
        {
            Text = situation == ProgressSituation.DELETE_RESOURCE ? "Deleting" : situation.ToString();
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 60);
            Controls.Add(bar);
            Controls.Add(label);
        }

        internal void setProgress(string text, int index, int count)
        {
            label.Text = text;
            bar.Maximum = Math.Max(count, 1);
            bar.Value = Math.Min(Math.Max(index, 0), bar.Maximum);
            Refresh();
        }
    }
}
