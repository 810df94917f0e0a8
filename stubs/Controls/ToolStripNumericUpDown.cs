// Stand-in for the host's tool strip number box (Yukar.Tool.Controls.ToolStripNumericUpDown), which
// can't be had here: a NumericUpDown hosted in a tool strip, forwarding its value and ValueChanged.
using System;
using System.Windows.Forms;

namespace Yukar.Tool.Controls
{
    public class ToolStripNumericUpDown : ToolStripControlHost
    {
        public ToolStripNumericUpDown() : base(new NumericUpDown { DecimalPlaces = 2 })
        {
            // Keeps the size given (the hosted box's own preferred width is only its arrows).
            AutoSize = false;
            NumericUpDown.ValueChanged += (s, e) => ValueChanged?.Invoke(this, e);
        }

        public override System.Drawing.Size GetPreferredSize(System.Drawing.Size constrainingSize)
        {
            return Size;
        }

        public event EventHandler ValueChanged;

        public NumericUpDown NumericUpDown => (NumericUpDown)Control;

        public decimal Value
        {
            get { return NumericUpDown.Value; }
            set { NumericUpDown.Value = value; }
        }

        public decimal Minimum
        {
            get { return NumericUpDown.Minimum; }
            set { NumericUpDown.Minimum = value; }
        }

        public decimal Maximum
        {
            get { return NumericUpDown.Maximum; }
            set { NumericUpDown.Maximum = value; }
        }

        public decimal Increment
        {
            get { return NumericUpDown.Increment; }
            set { NumericUpDown.Increment = value; }
        }

        public int DecimalPlaces
        {
            get { return NumericUpDown.DecimalPlaces; }
            set { NumericUpDown.DecimalPlaces = value; }
        }
    }
}
