// Stand-in for the host's grid (SBControl.SBDataGridView) and its numeric cell, which can't be had
// here: a DataGridView whose cells can be found by a string key (Cells[i] = cell and CurrentCell
// behave as on .NET when run on Mono), and a text cell that keeps its value inside
// MinValue..MaxValue at DecimalPlaces.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace SBControl
{
    public class SBDataGridView : DataGridView
    {
        /// <summary>Key → (row, column); filled by the derived grid that builds keyed rows.</summary>
        protected readonly Dictionary<string, KeyValuePair<int, int>> cellKeys = new Dictionary<string, KeyValuePair<int, int>>();

        public SBDataGridView()
        {
            RowTemplate = new Row();
        }

        // Mono's Cells[i] = cell inserts the cell in front of the old one instead of replacing it.
        // A row never holds more cells than there are columns, so an insert into a full row is
        // such an assignment and replaces the cell.
        class Row : DataGridViewRow
        {
            protected override DataGridViewCellCollection CreateCellsInstance()
            {
                return new Cells(this);
            }

            class Cells : DataGridViewCellCollection
            {
                readonly DataGridViewRow row;

                public Cells(DataGridViewRow row) : base(row)
                {
                    this.row = row;
                }

                public override void Insert(int index, DataGridViewCell dataGridViewCell)
                {
                    if (row.DataGridView != null && index < Count && Count >= row.DataGridView.ColumnCount)
                        RemoveAt(index);
                    base.Insert(index, dataGridViewCell);
                }
            }
        }

        /// <summary>
        /// The current cell. Setting the cell that is already current does nothing, as on .NET; Mono
        /// would select it again and raise SelectionChanged, whose handler sets it again.
        /// </summary>
        public new DataGridViewCell CurrentCell
        {
            get { return base.CurrentCell; }
            set
            {
                if (value != base.CurrentCell)
                    base.CurrentCell = value;
            }
        }

        /// <summary>True while a value is being changed by dragging; this grid has no drag editing.</summary>
        public bool IsDragChangeValue { get; protected set; }

        public bool GetCellIndex(string key, ref int row, ref int col)
        {
            KeyValuePair<int, int> cell;
            if (key == null || !cellKeys.TryGetValue(key, out cell))
                return false;
            row = cell.Key;
            col = cell.Value;
            return true;
        }
    }

    public class SBDataGridViewNumericUpDownCell : DataGridViewTextBoxCell
    {
        public decimal MinValue { get; set; } = int.MinValue;
        public decimal MaxValue { get; set; } = int.MaxValue;
        public decimal Increment { get; set; } = 1;
        public int DecimalPlaces { get; set; }

        // Numbers keep their type and strings stay strings; both are clamped and rounded.
        protected override bool SetValue(int rowIndex, object value)
        {
            decimal d;
            if (value != null && !(value is DBNull)
                && decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                decimal c = Math.Round(Math.Min(Math.Max(d, MinValue), MaxValue), DecimalPlaces);
                if (c != d)
                    value = value is string ? (object)c.ToString(CultureInfo.InvariantCulture) : Convert.ChangeType(c, value.GetType(), CultureInfo.InvariantCulture);
            }
            return base.SetValue(rowIndex, value);
        }

        public override object Clone()
        {
            var c = (SBDataGridViewNumericUpDownCell)base.Clone();
            c.MinValue = MinValue;
            c.MaxValue = MaxValue;
            c.Increment = Increment;
            c.DecimalPlaces = DecimalPlaces;
            return c;
        }
    }

    public class SBDataGridViewInitializeComboBoxEventArgs : EventArgs
    {
        public SBDataGridViewInitializeComboBoxEventArgs(string value, DataGridViewComboBoxCell comboBoxCell)
        {
            Value = value;
            ComboBoxCell = comboBoxCell;
        }

        /// <summary>Key of the row whose combo is being set up.</summary>
        public string Value { get; }
        public DataGridViewComboBoxCell ComboBoxCell { get; }
    }
}
