// Stand-ins for the host's styled WinForms controls (SBControl.SB*), which can't be had here: plain
// WinForms controls, plus designer-init support for the tool strip and a press-and-hold repeat
// event on the tool strip button.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SBControl
{
    public class SBContextMenuStrip : ContextMenuStrip
    {
        public SBContextMenuStrip(IContainer container) : base(container)
        {
        }
    }

    public class SBToolStrip : ToolStrip, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class SBToolStripButton : ToolStripButton
    {
        readonly Timer repeatTimer = new Timer();
        MouseEventArgs repeatArgs;

        /// <summary>
        /// Raised every 100 ms, after a 400 ms delay, while the left or right button is held. The press
        /// itself is left to MouseDown: the plug-in hands one handler, named for MouseDown, to both.
        /// </summary>
        public event MouseEventHandler RepeatHandler;

        public SBToolStripButton()
        {
            repeatTimer.Tick += (s, e) =>
            {
                repeatTimer.Interval = 100;
                if (Enabled)
                    RepeatHandler?.Invoke(this, repeatArgs);
                else
                    repeatTimer.Stop();
            };
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (RepeatHandler != null && (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right))
            {
                repeatArgs = e;
                repeatTimer.Interval = 400;
                repeatTimer.Start();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            repeatTimer.Stop();
            base.OnMouseUp(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            repeatTimer.Stop();
            base.OnMouseLeave(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                repeatTimer.Dispose();
            base.Dispose(disposing);
        }
    }

    public class SBToolStripLabel : ToolStripLabel
    {
    }

    public class SBTrackBar : TrackBar
    {
        // ValueChanged reports the user's scrubbing; a Value set by code to follow the frames
        // shown raises none.
        bool setting;

        public new event EventHandler ValueChanged;

        public SBTrackBar()
        {
            base.ValueChanged += (s, e) => { if (!setting) ValueChanged?.Invoke(this, e); };
        }

        public new int Value
        {
            get { return base.Value; }
            set { setting = true; try { base.Value = value; } finally { setting = false; } }
        }
    }

    public class SBTextBox : TextBox
    {
    }

    public class SBButton : Button
    {
    }

    public class SBLabel : Label
    {
    }

    public class SBNumericUpDown : NumericUpDown
    {
    }
}
