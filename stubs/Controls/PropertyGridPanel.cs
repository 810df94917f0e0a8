// Stand-in for the host's property grid (Yukar.Tool.Controls.PropertyGridPanel), which can't be had
// here. Given EditData, it builds one row per public property carrying [DisplayName] (declaration
// order; a [Category] adds a caption row before it), column 0 the label and column 1 the value,
// keyed by property name. Edits are written back into EditData before CellValueChanged reaches
// the handlers, then the other values are refreshed. Without EditData it is a plain DataGridView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SBControl;

namespace Yukar.Tool.Controls
{
    public class PropertyGridPanel : SBDataGridView
    {
        readonly Dictionary<int, PropertyInfo> rowProperties = new Dictionary<int, PropertyInfo>();
        object editData;
        Type builtType;
        bool refreshing;

        public PropertyGridPanel()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
        }

        /// <summary>Raised for each combo row while the rows are built: e.Value = key.</summary>
        public event EventHandler<SBDataGridViewInitializeComboBoxEventArgs> InitializeComboBox;

        /// <summary>Edit mode flag read by the owner (copy / paste / menus).</summary>
        public bool IsEdit { get; set; } = true;

        // Outside edit mode (a read-only motion) no cell can be edited, nor its picker opened.
        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            if (!IsEdit)
            {
                e.Cancel = true;
                return;
            }
            base.OnCellBeginEdit(e);
        }

        /// <summary>Builds the rows for a new type, otherwise only refreshes the values.</summary>
        public object EditData
        {
            get { return editData; }
            set
            {
                editData = value;
                if (value == null)
                    return;
                refreshing = true;
                try
                {
                    if (value.GetType() != builtType)
                        Build(value.GetType());
                }
                finally
                {
                    refreshing = false;
                }
                RefreshValues();
            }
        }

        void Build(Type type)
        {
            builtType = type;
            Rows.Clear();
            cellKeys.Clear();
            rowProperties.Clear();
            while (ColumnCount < 2)
                Columns.Add(new DataGridViewTextBoxColumn { SortMode = DataGridViewColumnSortMode.NotSortable });
            var props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0 && p.GetCustomAttribute<DisplayNameAttribute>() != null)
                .OrderBy(p => p.MetadataToken);
            foreach (var p in props)
            {
                var category = p.GetCustomAttribute<CategoryAttribute>();
                if (category != null)
                {
                    var caption = Rows[Rows.Add(category.Category, null)];
                    caption.Cells[0].ReadOnly = caption.Cells[1].ReadOnly = true;
                    caption.DefaultCellStyle.BackColor = SystemColors.ControlDark;
                    caption.DefaultCellStyle.ForeColor = SystemColors.ControlLightLight;
                }
                var row = Rows[Rows.Add(p.GetCustomAttribute<DisplayNameAttribute>().DisplayName, null)];
                row.Cells[0].ReadOnly = true;
                var cell = CreateValueCell(p);
                row.Cells[1] = cell;
                cell.ReadOnly = !p.CanWrite;
                cellKeys[p.Name] = new KeyValuePair<int, int>(row.Index, 1);
                rowProperties[row.Index] = p;
                var combo = cell as DataGridViewComboBoxCell;
                if (combo != null)
                    InitializeComboBox?.Invoke(this, new SBDataGridViewInitializeComboBoxEventArgs(p.Name, combo));
            }
        }

        static DataGridViewCell CreateValueCell(PropertyInfo p)
        {
            var t = p.PropertyType;
            DataGridViewCell cell;
            if (t == typeof(Guid) || (t == typeof(int) && p.Name.EndsWith("DefType")))
                cell = new ComboBoxCell();
            else if (t == typeof(bool))
                cell = new DataGridViewCheckBoxCell();
            else if (t == typeof(int) || t == typeof(short) || t == typeof(byte) || t == typeof(long))
                cell = new SBDataGridViewNumericUpDownCell();
            else if (t == typeof(float) || t == typeof(double) || t == typeof(decimal))
                cell = new SBDataGridViewNumericUpDownCell { DecimalPlaces = 2 };
            else
                cell = new DataGridViewTextBoxCell();
            cell.ValueType = t;
            return cell;
        }

        /// <summary>Puts EditData's current values into the cells that differ, without raising CellValueChanged.</summary>
        void RefreshValues()
        {
            refreshing = true;
            try
            {
                foreach (var pair in rowProperties)
                {
                    if (pair.Key >= RowCount)
                        continue;
                    object value = pair.Value.GetValue(editData);
                    var cell = Rows[pair.Key].Cells[1];
                    if (!Equals(cell.Value, value))
                        cell.Value = value;
                }
            }
            finally
            {
                refreshing = false;
            }
        }

        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            if (refreshing)
                return;
            PropertyInfo p;
            if (editData != null && e.ColumnIndex == 1 && e.RowIndex >= 0 && rowProperties.TryGetValue(e.RowIndex, out p) && p.CanWrite)
            {
                object value = Rows[e.RowIndex].Cells[1].Value;
                try
                {
                    if (value != null && !(value is DBNull))
                        p.SetValue(editData, ConvertTo(value, p.PropertyType));
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
                {
                }
                RefreshValues();
            }
            base.OnCellValueChanged(e);
        }

        static object ConvertTo(object value, Type type)
        {
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(Guid))
                return new Guid(value.ToString());
            if (type.IsEnum)
                return value is string ? Enum.Parse(type, (string)value) : Enum.ToObject(type, value);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        // Combo and check box choices are committed at once, so the value reaches EditData now.
        protected override void OnCurrentCellDirtyStateChanged(EventArgs e)
        {
            if (IsCurrentCellDirty && (CurrentCell is DataGridViewComboBoxCell || CurrentCell is DataGridViewCheckBoxCell))
                CommitEdit(DataGridViewDataErrorContexts.Commit);
            base.OnCurrentCellDirtyStateChanged(e);
        }

        // A combo value missing from its list is shown blank instead of raising an error.
        protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
        {
            e.ThrowException = false;
            base.OnDataError(false, e);
        }

        // Shows the DisplayMember of the list entry holding the value (Mono's combo cell shows the raw value).
        class ComboBoxCell : DataGridViewComboBoxCell
        {
            protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
                TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
            {
                var list = (DataSource as IListSource)?.GetList() ?? DataSource as IList;
                if (list != null && !string.IsNullOrEmpty(ValueMember) && !string.IsNullOrEmpty(DisplayMember))
                {
                    foreach (var item in list)
                    {
                        var props = TypeDescriptor.GetProperties(item);
                        if (Equals(props[ValueMember]?.GetValue(item), value))
                            return Convert.ToString(props[DisplayMember]?.GetValue(item));
                    }
                }
                return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
            }
        }

        // Mono scrolls on a keyboard move when the row's index, hidden rows counted, passes the
        // number of rows shown. As on .NET, while all the visible rows fit (no scroll bar) the
        // first row stays at the top.
        static readonly FieldInfo firstRowIndex = typeof(DataGridView).GetField("first_row_index", BindingFlags.NonPublic | BindingFlags.Instance);

        protected override void OnScroll(ScrollEventArgs e)
        {
            if (!VerticalScrollBar.Visible && firstRowIndex != null && (int)firstRowIndex.GetValue(this) != 0)
            {
                firstRowIndex.SetValue(this, 0);
                Invalidate();
            }
            base.OnScroll(e);
        }

        // Mono's Tab onto a hidden row clears the current cell and keeps the key; as on .NET, Tab
        // past the last visible cell moves on to the next control.
        protected override bool ProcessDataGridViewKey(KeyEventArgs e)
        {
            if (e.KeyData == Keys.Tab && CurrentCell != null && CurrentCell.ColumnIndex == ColumnCount - 1
                && Rows.GetNextRow(CurrentCell.RowIndex, DataGridViewElementStates.Visible) == -1)
                return false;
            return base.ProcessDataGridViewKey(e);
        }

        public void SetReadOnlyValue(int row, int col, bool readOnly)
        {
            var cell = Rows[row].Cells[col];
            cell.ReadOnly = readOnly;
            cell.Style.ForeColor = readOnly ? SystemColors.GrayText : Color.Empty;
            cell.Style.BackColor = readOnly ? SystemColors.Control : Color.Empty;
        }

        public void SetReadOnlyValue(string key, bool readOnly)
        {
            int row = 0, col = 0;
            if (GetCellIndex(key, ref row, ref col))
                SetReadOnlyValue(row, col, readOnly);
        }

        public void SetMinMaxCell(int row, int col, int min, int max)
        {
            var cell = Rows[row].Cells[col] as SBDataGridViewNumericUpDownCell;
            if (cell != null)
            {
                cell.MinValue = min;
                cell.MaxValue = max;
            }
        }
    }
}
