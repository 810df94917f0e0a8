// Stand-in for the host's caption bar (SBControl.SBCaptionBar), which can't be had here: a strip
// docked at the top showing its Text, with a search box at the right when SearchEnabled.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SBControl
{
    public class SBCaptionBar : Control, ISupportInitialize
    {
        readonly TextBox searchBox = new TextBox();
        bool searchEnabled;
        int searchBoxMinWidth = 35, searchBoxMaxWidth = 200;

        public event Action<SBCaptionBar> SearchTextChanged;

        public SBCaptionBar()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            Dock = DockStyle.Top;
            Height = 24;
            searchBox.Visible = false;
            searchBox.TextChanged += (s, e) => SearchTextChanged?.Invoke(this);
            Controls.Add(searchBox);
        }

        // Splitter sizes the host uses to fit the bar to its panel; kept as given.
        public int ResizeWithSplitterDefaultSize { get; set; }
        public int ResizeWithSplitterMinSize { get; set; }

        public int SearchBoxMinWidth
        {
            get { return searchBoxMinWidth; }
            set { searchBoxMinWidth = value; PerformLayout(); }
        }

        public int SearchBoxMaxWidth
        {
            get { return searchBoxMaxWidth; }
            set { searchBoxMaxWidth = value; PerformLayout(); }
        }

        public bool SearchEnabled
        {
            get { return searchEnabled; }
            set { searchEnabled = searchBox.Visible = value; PerformLayout(); Invalidate(); }
        }

        public string SearchText
        {
            get { return searchBox.Text; }
            set { searchBox.Text = value ?? ""; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        int SearchBoxWidth => searchEnabled ? Math.Max(searchBoxMinWidth, Math.Min(searchBoxMaxWidth, Width / 2)) : 0;

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            int w = SearchBoxWidth;
            searchBox.SetBounds(Width - w - 2, Math.Max(0, (Height - searchBox.Height) / 2), w, searchBox.Height);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var r = new Rectangle(4, 0, Math.Max(0, Width - SearchBoxWidth - 8), Height);
            TextRenderer.DrawText(e.Graphics, Text, Font, r, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}
