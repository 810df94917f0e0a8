// Stand-in for the host's grid (SBControl.SBDataGridView) and its numeric cell, which can't be had
// here: a DataGridView whose cells can be found by a string key (Cells[i] = cell, CurrentCell,
// row auto-size, content clicks and header clicks work as the plug-in expects when run on
// Mono), and a text cell that keeps its value inside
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

        // Mono does not resize rows to their contents when values change, even with
        // AutoSizeRowsMode on; a multi-line cell then shows only its first line.
        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            base.OnCellValueChanged(e);
            if (AutoSizeRowsMode != DataGridViewAutoSizeRowsMode.None && e.RowIndex >= 0 && e.RowIndex < RowCount)
                FitRowHeight(Rows[e.RowIndex]);
        }

        void FitRowHeight(DataGridViewRow row)
        {
            int height = RowTemplate.Height;
            foreach (DataGridViewCell cell in row.Cells)
            {
                string text = cell.Value as string;
                if (string.IsNullOrEmpty(text))
                    continue;
                var font = cell.InheritedStyle.Font ?? Font;
                var size = TextRenderer.MeasureText(text, font, new System.Drawing.Size(Math.Max(cell.OwningColumn.Width - 4, 1), 0), TextFormatFlags.WordBreak);
                height = Math.Max(height, size.Height + 6);
            }
            if (row.Height != height)
                row.Height = height;
        }

        // Mono raises no mouse click events for the row, column and corner headers, no
        // RowHeaderMouseDoubleClick, and CellContentClick only over a cell's text (after
        // CellMouseClick). Here a left click anywhere in a text cell counts as a click on its
        // content, as the timeline expects, and the header events are raised from the mouse.
        bool headerClicked, rowHeaderDoubleClicked;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            headerClicked = rowHeaderDoubleClicked = false;
            // Mono loses the keyboard focus when a combo's list or an editing box closes, and a
            // click then does not give it back (keys went nowhere); on .NET a click focuses the grid.
            if (!ContainsFocus)
                Focus();
            base.OnMouseDown(e);
        }

        // Mono's ClearSelection and DataGridViewCell.Selected raise no SelectionChanged; .NET
        // raises it on each change, and the timeline's click handling relies on that.
        string raisedSelection = "";

        string selectionKey()
        {
            var key = new System.Text.StringBuilder();
            foreach (DataGridViewCell cell in SelectedCells)
                key.Append(cell.RowIndex).Append(',').Append(cell.ColumnIndex).Append(';');
            return key.ToString();
        }

        void raiseSilentSelectionChange()
        {
            if (selectionKey() != raisedSelection)
                OnSelectionChanged(EventArgs.Empty);
        }

        public new void ClearSelection()
        {
            base.ClearSelection();
            raiseSilentSelectionChange();
        }

        // Mono's Dispose clears the selection and so raises SelectionChanged while the owner is
        // being torn down; .NET's raises none once disposal has begun.
        bool disposeBegun;

        protected override void Dispose(bool disposing)
        {
            disposeBegun = true;
            base.Dispose(disposing);
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            if (disposeBegun)
                return;
            raisedSelection = selectionKey();
            base.OnSelectionChanged(e);
        }

        // Mono's OnCellMouseClick fails for a header (it looks up the cell), so for headers the
        // handlers are called directly.
        static readonly object cellMouseClickKey = typeof(DataGridView).GetField("CellMouseClickEvent",
            System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)?.GetValue(null);

        protected override void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                headerClicked = true;
                if (cellMouseClickKey != null)
                    (Events[cellMouseClickKey] as DataGridViewCellMouseEventHandler)?.Invoke(this, e);
                return;
            }
            // Mono still reports the button as held while the release is handled; the click is
            // raised once it is up, as on .NET, where handlers see no button held.
            if (MouseButtons != MouseButtons.None && IsHandleCreated)
            {
                BeginInvoke((Action)(() => OnCellMouseClick(e)));
                return;
            }
            base.OnCellMouseClick(e);
            raiseSilentSelectionChange();
            if (e.Button != MouseButtons.Left || e.RowIndex < 0 || e.ColumnIndex < 0 || e.RowIndex >= RowCount || e.ColumnIndex >= ColumnCount)
                return;
            var cell = this[e.ColumnIndex, e.RowIndex];
            if (cell is DataGridViewTextBoxCell && !cell.ContentBounds.Contains(e.X, e.Y))
                OnCellContentClick(new DataGridViewCellEventArgs(e.ColumnIndex, e.RowIndex));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (headerClicked)
                return;
            var hit = HitTest(e.X, e.Y);
            if (hit.Type != DataGridViewHitTestType.RowHeader && hit.Type != DataGridViewHitTestType.ColumnHeader && hit.Type != DataGridViewHitTestType.TopLeftHeader)
                return;
            headerClicked = true;
            var r = hit.Type == DataGridViewHitTestType.TopLeftHeader ? System.Drawing.Rectangle.Empty : GetCellDisplayRectangle(hit.ColumnIndex, hit.RowIndex, false);
            var args = new DataGridViewCellMouseEventArgs(hit.ColumnIndex, hit.RowIndex, e.X - r.X, e.Y - r.Y, e);
            OnCellMouseClick(args);
            if (hit.Type == DataGridViewHitTestType.RowHeader)
                OnRowHeaderMouseClick(args);
            else if (hit.Type == DataGridViewHitTestType.ColumnHeader)
                OnColumnHeaderMouseClick(args);
        }

        protected override void OnRowHeaderMouseDoubleClick(DataGridViewCellMouseEventArgs e)
        {
            rowHeaderDoubleClicked = true;
            base.OnRowHeaderMouseDoubleClick(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            var hit = HitTest(e.X, e.Y);
            if (!rowHeaderDoubleClicked && hit.Type == DataGridViewHitTestType.RowHeader && hit.RowIndex >= 0)
            {
                var r = GetCellDisplayRectangle(-1, hit.RowIndex, false);
                OnRowHeaderMouseDoubleClick(new DataGridViewCellMouseEventArgs(-1, hit.RowIndex, e.X - r.X, e.Y - r.Y, e));
            }
        }

        // Mono asks the current cell whether a key starts editing on key releases too (releasing
        // Ctrl+Z after an undo opened the new current cell for editing); .NET asks on presses only.
        internal bool keyPressed;

        protected override bool ProcessKeyEventArgs(ref Message m)
        {
            keyPressed = m.Msg == 0x100 || m.Msg == 0x102;
            return base.ProcessKeyEventArgs(ref m);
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

        // As on .NET, neither a key release nor a key with Ctrl or Alt starts editing.
        public override bool KeyEntersEditMode(KeyEventArgs e)
        {
            return (DataGridView as SBDataGridView)?.keyPressed != false && !e.Control && !e.Alt && base.KeyEntersEditMode(e);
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
