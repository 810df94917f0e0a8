/*
 * Hosts the editor for one NSprite effect: a timeline grid, a property grid and a live preview
 * control that draws the effect and reports frame changes back. Edits end by snapshotting the
 * whole NSprite into an in-memory undo stack whose top mirrors the current data. Undo or redo
 * reloads a snapshot into the same object and rebuilds the grid through setRom. The preview drives
 * the play-time label and track bar, and when playback is idle the track bar position is mapped
 * back to a timeline column. Keyboard shortcuts are caught at the parent form, and on close the
 * graphics list is compacted and empty nodes are dropped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using SBControl;
using Yukar.Tool.Controls;
using Yukar.Tool;
using Yukar.Common.Rom;
using Yukar.Common.Resource;
using EffectEditorPlugin.Properties;
using System.Linq;

namespace EffectEditorPlugin
{
    public partial class EffectEditPanel : EditPanel
    {
        /// <summary>
        /// Exposes the NSprite under edit as a plain RomItem; it is the same object that undo and
        /// redo reload in place.
        /// </summary>
        public RomItem EditRom { get { return rom; } }
        /// <summary>
        /// The chosen texture lives in the toolbar button's Tag, so reading returns null until
        /// setTexture has stored one there.
        /// </summary>
        public Texture BackgroundTexture
        {
            get { return toolStripButton_backgroundImage.Tag as Texture; }
            set { setTexture(toolStripButton_backgroundImage, value, false); }
        }
        /// <summary>
        /// Same Tag-backed storage as BackgroundTexture, but setTexture is called with true for
        /// this button.
        /// </summary>
        public Texture TargetTexture
        {
            get { return toolStripButton_targetImage.Tag as Texture; }
            set { setTexture(toolStripButton_targetImage, value, true); }
        }
        /// <summary>
        /// Backed directly by the toolbar up-down, whose Minimum and Maximum the constructor sets
        /// from Util's preview scale limits; the float is converted to and from decimal on each
        /// access.
        /// </summary>
        public float PreviewScale
        {
            get { return (float)toolStripNumericUpDown_Scale.Value; }
            set { toolStripNumericUpDown_Scale.Value = (decimal)value; }
        }
        /// <summary>
        /// These toggles keep no separate field: the toolbar buttons' Checked state is the single
        /// source, and the Load handler copies each one into the preview control.
        /// </summary>
        public bool ScreenMarkerEnabled
        {
            get { return sbToolStripButton_screenMarker.Checked; }
            set { sbToolStripButton_screenMarker.Checked = value; }
        }
        public bool LayerMarkerEnabled
        {
            get { return sbToolStripButton_layerMarker.Checked; }
            set { sbToolStripButton_layerMarker.Checked = value; }
        }
        public bool TargetEnabled
        {
            get { return sbToolStripButton_target.Checked; }
            set { sbToolStripButton_target.Checked = value; }
        }
        public bool BackgroundEnabled
        {
            get { return sbToolStripButton_background.Checked; }
            set { sbToolStripButton_background.Checked = value; }
        }
        public bool Loop
        {
            get { return sbToolStripButton_loop.Checked; }
            set { sbToolStripButton_loop.Checked = value; }
        }

        List<string> graphics_names = new List<string>();
        /// <summary>
        /// The effect being edited; setRom replaces it only when handed a different object, and
        /// undo and redo load data into it in place.
        /// </summary>
        NSprite rom;
        /// <summary>
        /// -1 means no timeline cell is current; setRom resets both back to -1.
        /// </summary>
        int currentRowIndex = -1;
        int currentColIndex = -1;
        /// <summary>
        /// Each entry is a full binary save of rom. The top of undoList is the current state, so
        /// two entries are needed before anything can be undone; redoList holds states moved off by
        /// undo.
        /// </summary>
        Stack<MemoryStream> undoList = new Stack<MemoryStream>();
        Stack<MemoryStream> redoList = new Stack<MemoryStream>();
        List<RomItem> effectSourceList;

        bool linkLayerMarkerEnabled = true;

        /// <summary>
        /// Raised while the constructor and reflectFromRom fill the controls.
        /// </summary>
        bool loading;

        /// <summary>
        /// Fixed row indices in the timeline grid: five header rows for timing, frame, screen
        /// flash, target flash and sound, with layer (node) rows from index 5 onward.
        /// </summary>
        const int ROW_TIMING = 0;
        const int ROW_FRAME = 1;
        const int ROW_SCREEN_FLASH = 2;
        const int ROW_TARGET_FLASH = 3;
        const int ROW_SE = 4;
        const int ROW_NODE_START = 5;

        const int FRAME_WIDTH = 160;

        PropType propType;
        NSprite.NodeDef currentNode;
        NSprite.NodeDef recentData;
        Texture currentTexture;
        System.Drawing.Image currentImage;

        /// <summary>
        /// Column names shared by the four DataTables below, used as the display and value members
        /// of their combo boxes.
        /// </summary>
        const string DataTableDisplayMember = "Name";
        const string DataTableValueMember = "Id";
        DataTable dataTablePosScaleColorChange;
        DataTable dataTableRotateChange;
        DataTable dataTableCellType;
        DataTable datatableSE;

        /// <summary>
        /// Raised by syncTimelineCell for as long as it moves the grid selection to match the track
        /// bar.
        /// </summary>
        bool syncing;
        /// <summary>
        /// Filled from the play button's designer text split on '/': index 0 is shown while stopped
        /// and index 1, if present, while playing.
        /// </summary>
        string[] playButtonTexts;
        bool selectForContextMenu;

        /// <summary>
        /// Icons drawn beside each target-position combo item; their order matches the combo's item
        /// indices, which reflectFromRom sets from rom.origPos.
        /// </summary>
        System.Drawing.Image[] origImages = new Image[]
        {
            Resources.OrigCenter,
            Resources.OrigFoot,
            Resources.OrigScreen,
            Resources.OrigHead,
        };
        /// <summary>
        /// Read by the shortcut handler: tmpColumn below zero disables copy, cut and paste, and
        /// tmpRow below zero makes them act on whole frames.
        /// </summary>
        CopyInfo copyInfo = new CopyInfo();

        readonly System.Drawing.Color[] colors = new Color[]{
            System.Drawing.Color.FromArgb(0x80, 0x00, 0x00),
            System.Drawing.Color.FromArgb(0x00, 0x80, 0x80),
            System.Drawing.Color.FromArgb(0x80, 0x80, 0x00),
            System.Drawing.Color.FromArgb(0x00, 0x00, 0x80),
            System.Drawing.Color.FromArgb(0x00, 0x80, 0x00),
            System.Drawing.Color.FromArgb(0x80, 0x00, 0x80) };

        #region Controls
        private System.ComponentModel.IContainer components;
        private Yukar.Tool.Controls.SplitContainer splitContainer1;
        private Yukar.Tool.Controls.SplitContainer splitContainer3;
        private Yukar.Tool.Controls.EffectPreviewControl effectPreviewControl;
        private Yukar.Tool.Controls.PropertyGridPanel dataGridView_timeline;
        private SBControl.SBContextMenuStrip contextMenuStrip_dataGrid;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_cut;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_copy;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_paste;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_deleteFrame;
        private System.Windows.Forms.ImageList imageList1;
        private SBControl.SBCaptionBar captionBar_title;
        private SBControl.SBCaptionBar captionBar_timeline;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private SBControl.SBToolStripButton sbToolStripButton_addFrame;
        private SBControl.SBToolStripButton sbToolStripButton_addLayer;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private SBControl.SBToolStripButton sbToolStripButton_scale;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private SBControl.SBToolStripButton sbToolStripButton_target;
        private Yukar.Tool.Controls.ToolStripNumericUpDown toolStripNumericUpDown_Scale;
        private SBControl.SBCaptionBar captionBar_properties;
        private Yukar.Tool.Controls.SplitContainer splitContainer2;
        private Yukar.Tool.Controls.PropertyGridPanel dataGridView_Properties;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.PictureBox pictureBox_image;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_deleteLayer;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_insertLayer;
        private SBControl.SBTextBox sbTextBox_rename;
        private SBControl.SBToolStripButton sbToolStripButton_screenMarker;
        private SBControl.SBToolStripButton toolStripButton_targetImage;
        private SBControl.SBToolStripButton toolStripButton_backgroundImage;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_targetPosition;
        private SBControl.SBToolStripButton sbToolStripButton_background;
        private SBControl.SBToolStripButton sbToolStripButton_copy;
        private SBControl.SBToolStripButton sbToolStripButton_paste;
        private SBControl.SBToolStripButton sbToolStripButton_delete;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private SBControl.SBToolStripButton sbToolStripButton_play;
        private SBControl.SBToolStripButton sbToolStripButton_loop;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_delete;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private SBControl.SBToolStripLabel toolStripLabel_playTime;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_insertFrame;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_upLayer;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_downLayer;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private SBControl.SBTrackBar sbTrackBar_playTime;
        private System.Windows.Forms.Timer timer1;
        private SBControl.SBToolStripButton sbToolStripButton_layerMarker;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_cutFrame;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_pasteFrame;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_copyFrame;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_pasteInsertFrame;
        private SBControl.SBToolStripButton sbToolStripButton_stop;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_cutLayer;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_copyLayer;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_pasteLayer;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_pasteInsertLayer;
        private SBControl.SBToolStripButton sbToolStripButton_shift;
        private System.Windows.Forms.Panel panel_scroll;
        private SBControl.SBButton sbButton_shiftRight;
        private SBControl.SBButton sbButton_shiftLeft;
        private SBControl.SBButton sbButton_shiftDown;
        private SBControl.SBButton sbButton_shiftUp;
        private SBControl.SBLabel sbLabel_shiftUnit;
        private SBControl.SBNumericUpDown sbNumericUpDown_unit;
        private SBControl.SBToolStripButton sbToolStripButton_addMask;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_insertMaskLayer;
        #endregion

        #region EditPanel
        /// <summary>
        /// Keeps loading raised for the whole setup, builds the lookup tables, then stores the rom.
        /// The rom must be assigned before updatePlayTimeTrackBar and clearUndo, since both read or
        /// save it.
        /// </summary>
        public EffectEditPanel(NSprite rom, string tagPrefix = null) : base(false, false, false)
        {
            loading = true;
            InitializeComponent();

            toolStripNumericUpDown_Scale.Minimum = Util.MINIMUM_PREVIEW_SCALE;
            toolStripNumericUpDown_Scale.Maximum = Util.MAXIMUM_PREVIEW_SCALE;

            // With a prefix, every split container and property grid panel whose Tag is a string
            // gets the prefix prepended, so panels built with different prefixes end up with
            // different tags; non-string tags are left alone.
            if (tagPrefix != null) {
                List<Control> controlList = new List<Control>();
                FormUtil.CollectSpecifiedTypeControl(typeof(Yukar.Tool.Controls.SplitContainer), this, controlList);
                FormUtil.CollectSpecifiedTypeControl(typeof(PropertyGridPanel), this, controlList);
                foreach (Control c in controlList) {
                    if (c.Tag is string) {
                        c.Tag = tagPrefix + c.Tag.ToString();
                    }
                }
            }

            // Stores null in both image buttons' Tags through the same path the texture properties
            // use.
            setTexture(toolStripButton_targetImage, null, true);
            setTexture(toolStripButton_backgroundImage, null, false);

            // set repeater for repeat control
            this.sbToolStripButton_scale.RepeatHandler += sbToolStripButton_scale_MouseDown;

            // For text of the form first/second, the button starts with the first part and
            // updatePlayButton switches to the second while playing.
            playButtonTexts = sbToolStripButton_play.Text.Split('/');
            sbToolStripButton_play.Text = playButtonTexts[0];

            // Owner drawing lets ComboBox_DrawItem put an origin icon before each item's text.
            toolStripComboBox_targetPosition.ComboBox.DrawMode = DrawMode.OwnerDrawFixed;
            toolStripComboBox_targetPosition.ComboBox.DrawItem += ComboBox_DrawItem;

            panel_scroll.Visible = false;

            // initialize datatable
            var catalog = CatalogManager.getSelf().catalog;
            int i = 0;
            // The easing names arrive as one string split on Global.SEPARATOR_ITEM; each row's Id
            // is its position in that list, so the stored easing value is the index of its name.
            var easingMethodNames = Util.EasingMethodNames.Split(Global.SEPARATOR_ITEM);
            // datatable for combo box for easing change type pos/scale/color
            dataTablePosScaleColorChange = new DataTable();
            dataTablePosScaleColorChange.Columns.Add(DataTableDisplayMember, typeof(string));
            dataTablePosScaleColorChange.Columns.Add(DataTableValueMember, typeof(int));
            i = 0;
            foreach (var name in easingMethodNames) {
                dataTablePosScaleColorChange.Rows.Add(name, i++);
            }
            // datatable for combo box for easing change type rotate
            dataTableRotateChange = new DataTable();
            dataTableRotateChange.Columns.Add(DataTableDisplayMember, typeof(string));
            dataTableRotateChange.Columns.Add(DataTableValueMember, typeof(int));
            // Filled the same way as the pos/scale/color table, with the same names and indices,
            // but as a separate table object.
            i = 0;
            foreach (var name in easingMethodNames) {
                dataTableRotateChange.Rows.Add(name, i++);
            }
            // datatable for combo box for cell type
            dataTableCellType = new DataTable();
            dataTableCellType.Columns.Add(DataTableDisplayMember, typeof(string));
            dataTableCellType.Columns.Add(DataTableValueMember, typeof(System.Guid));
            // The first row pairs easingMethodNames[0] with Guid.Empty as the no-texture entry,
            // followed by every texture the catalog's filtered list returns.
            dataTableCellType.Rows.Add(easingMethodNames[0], System.Guid.Empty);
            foreach (var item in catalog.getFilteredItemList(typeof(Texture), true))
            {
                dataTableCellType.Rows.Add(item.name, item.guId);
            }
            // datatable for combo box for se
            datatableSE = new DataTable();
            datatableSE.Columns.Add(DataTableDisplayMember, typeof(string));
            datatableSE.Columns.Add(DataTableValueMember, typeof(System.Guid));
            // Guid.Empty stands for no sound; the catalog's sound resources follow.
            datatableSE.Rows.Add(Resources.str_Empty, System.Guid.Empty);
            foreach (var item in catalog.getFilteredItemList(typeof(SoundResource), true))
            {
                datatableSE.Rows.Add(item.name, item.guId);
            }

            this.rom = rom;
            loading = false;
            updatePlayTimeLabel(0);
            updatePlayTimeTrackBar(0);

            // Drops any old snapshots and pushes one of rom as the baseline, so the undo stack
            // starts with a single entry and nothing to undo.
            clearUndo();
        }

        /// <summary>
        /// Fills the item's background, draws the origImages icon for the same index vertically
        /// centred in the row, then draws the item text starting just right of the icon.
        /// </summary>
        private void ComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            var g = e.Graphics;
            using (SolidBrush sb = new SolidBrush(e.BackColor))
            {
                g.FillRectangle(sb, e.Bounds);
            }

            var image = origImages[e.Index];
            g.DrawImage(image, e.Bounds.Left, e.Bounds.Top + (e.Bounds.Height - image.Height) / 2, image.Width, image.Height);

            using (SolidBrush sb = new SolidBrush(e.ForeColor))
            {
                g.DrawString(toolStripComboBox_targetPosition.Items[e.Index].ToString(), e.Font, sb, e.Bounds.Left + image.Width, e.Bounds.Top);
            }
        }

        /// <summary>
        /// Saves rom to a new stream and pushes it unless it is byte-identical to the current top,
        /// so repeated pushes after clicks or key releases that changed nothing add no entry. A new
        /// state clears redo by default; doUndo passes false so the state it just moved to redo
        /// survives.
        /// </summary>
        void pushUndo(bool isClearRedo = true)
        {
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);
            rom.save(bw);
            // Rewinds before the comparison so compareBinary, and any later load, reads from the
            // start.
            ms.Seek(0, SeekOrigin.Begin);
            if (undoList.Count > 0 && Yukar.Common.Util.compareBinary(undoList.First(), ms) == 0)
            {
                Console.WriteLine("Undo not pushed (same binary) : " + undoList.Count);
                return;
            }
            undoList.Push(ms);
            Console.WriteLine("Undo pushed : " + undoList.Count);
            if (isClearRedo)
            {
                clearRedo();
            }
        }
        /// <summary>
        /// Example: undo holds A, B, C with C on top. C moves to redo, B is popped and loaded into
        /// rom, and setRom rebuilds the views; pushUndo then saves a fresh copy of B as the new
        /// top, leaving undo A, B' and redo C.
        /// </summary>
        void doUndo()
        {
            if (!this.isUndoAvailable())
            {
                return;
            }
            // The current cell is read before setRom, because setRom clears the timeline rows.
            var nextCurrentRow = dataGridView_timeline.CurrentCell?.RowIndex ?? -1;
            var nextCurrentColumn = dataGridView_timeline.CurrentCell?.ColumnIndex ?? -1;
            redoList.Push(undoList.Pop());
            MemoryStream ms = undoList.Pop();
            ms.Seek(0, SeekOrigin.Begin);
            BinaryReader br = new BinaryReader(ms);
            rom.load(br);
            // rom is the same object, so setRom sees no new rom and keeps the history instead of
            // clearing it.
            setRom(rom);

            pushUndo(isClearRedo: false);

            finishUndoRedo(nextCurrentRow, nextCurrentColumn);
        }
        /// <summary>
        /// The redo stream is loaded and then pushed back onto undo as-is, becoming the new top
        /// that mirrors the current state; no new snapshot is taken.
        /// </summary>
        void doRedo()
        {
            if (!this.isRedoAvailable())
            {
                return;
            }
            var nextCurrentRow = dataGridView_timeline.CurrentCell?.RowIndex ?? -1;
            var nextCurrentColumn = dataGridView_timeline.CurrentCell?.ColumnIndex ?? -1;
            MemoryStream ms = redoList.Pop();
            ms.Seek(0, SeekOrigin.Begin);
            BinaryReader br = new BinaryReader(ms);
            rom.load(br);
            undoList.Push(ms);
            setRom(rom);

            finishUndoRedo(nextCurrentRow, nextCurrentColumn);
        }
        /// <summary>
        /// Restores the grid's current cell to where it was before the rebuild, clamping row and
        /// column to the last ones still present when the reloaded data has fewer; a -1 position
        /// skips the restore. The panel is marked modified in every case.
        /// </summary>
        void finishUndoRedo(int currentRow, int currentColumn)
        {
            if (currentRow >= 0 && currentColumn >= 0) {
                if (currentRow >= dataGridView_timeline.Rows.Count) {
                    currentRow = dataGridView_timeline.Rows.Count - 1;
                }
                if (currentRow >= 0) {
                    var cells = dataGridView_timeline.Rows[currentRow].Cells;
                    if (currentColumn >= cells.Count) {
                        currentColumn = cells.Count - 1;
                    }
                    if (currentColumn >= 0) {
                        dataGridView_timeline.CurrentCell = dataGridView_timeline.Rows[currentRow].Cells[currentColumn];
                    }
                }
            }

            setToModified();
        }
        /// <summary>
        /// Disposes every stored stream before clearing, then leaves a single baseline snapshot of
        /// the current rom with an empty redo stack.
        /// </summary>
        void clearUndo()
        {
            foreach (var ms in this.undoList)
            {
                ms.Dispose();
            }
            this.undoList.Clear();
            pushUndo(true);
            clearRedo();
        }
        void clearRedo()
        {
            foreach (var ms in redoList)
            {
                ms.Dispose();
            }
            redoList.Clear();
        }
        /// <summary>
        /// The top entry is the current state, so one older entry is needed beneath it.
        /// </summary>
        bool isUndoAvailable()
        {
            return this.undoList.Count >= 2;
        }
        bool isRedoAvailable()
        {
            return this.redoList.Count >= 1;
        }

        /// <summary>
        /// Always restarts the preview, empties the grid and clears node and property selection
        /// before rebuilding from the rom. Stopping playback, swapping the field and resetting undo
        /// happen only when inRom is a different object; passing the same object, as undo and redo
        /// do, keeps both playback state and history.
        /// </summary>
        public void setRom(NSprite inRom, int inCurrentColIndex = -1, int inCurrentRowIndex = -1)
        {
            // Taken before rom is reassigned below, since checking afterwards would always see the
            // same object.
            bool isNewRom = !ReferenceEquals(rom, inRom);
            effectPreviewControl.finalize(false);
            effectPreviewControl.initialize();
            dataGridView_timeline.Rows.Clear();
            if (!ReferenceEquals(rom, inRom))
            {
                effectPreviewControl.stop();
                updatePlayButton(false);
                rom = inRom;
            }
            currentNode = null;
            currentColIndex = currentRowIndex = -1;
            SetProperties(PropType.PROP_NONE);
            reflectFromRom();
            effectPreviewControl.setCurrentFrame(0, inRom);
            updatePlayTimeLabel(0);
            updatePlayTimeTrackBar(0);
            if (isNewRom)
            {
                clearUndo();
            }
        }

        /// <summary>
        /// Wires the preview's callbacks, hands it the game screen size and copies the toolbar
        /// toggle states into it. It then selects the first layer row, which requires the timeline
        /// built by reflectFromRom to have at least ROW_NODE_START + 1 rows.
        /// </summary>
        private void EffectEditPanel_Load(object sender, EventArgs e)
        {
            effectPreviewControl.setDoDragListener(this.doDrag);
            effectPreviewControl.setEnableSound();

            var gameSettings = CatalogManager.getSelf().catalog.getGameSettings(true);
            effectPreviewControl.screenWidth = gameSettings.screenWidth;
            effectPreviewControl.screenHeight = gameSettings.screenHeight;

            effectPreviewControl.setScale((float)this.toolStripNumericUpDown_Scale.Value);
            // Each wheel step moves the scale by one Increment in the wheel's direction, clamped
            // to the up-down's range.
            effectPreviewControl.onWheel += (x) =>
            {
                var upDown = this.toolStripNumericUpDown_Scale;
                upDown.Value = Math.Min(upDown.Maximum,
                    Math.Max(upDown.Minimum, upDown.Value + (x > 0 ? toolStripNumericUpDown_Scale.Increment : -toolStripNumericUpDown_Scale.Increment)));
            };
            // Arrow keys nudge the selected nodes by one unit through the same doDrag path as
            // mouse dragging; other keys, or an empty selection, do nothing.
            effectPreviewControl.onKey += (ev) =>
            {
                int x = 0, y = 0;
                if (ev.KeyCode == Keys.Up)
                {
                    y--;
                }
                else if (ev.KeyCode == Keys.Down)
                {
                    y++;
                }
                else if (ev.KeyCode == Keys.Left)
                {
                    x--;
                }
                else if (ev.KeyCode == Keys.Right)
                {
                    x++;
                }
                if ((x == 0 && y == 0) || effectPreviewControl.SelectedNodes.Count == 0)
                {
                    return;
                }
                this.doDrag(x, y);
            };
            effectPreviewControl.onFrameChanged += onFrameChanged;
            // Releasing a key or the left mouse button over the preview is where a drag or nudge
            // ends, so the result is snapshotted then; pushUndo filters out unchanged data.
            effectPreviewControl.KeyUp += EffectPreviewControl_KeyUp;
            effectPreviewControl.MouseUp += EffectPreviewControl_MouseUp;

            effectPreviewControl.setScreenMarkerEnabled(this.sbToolStripButton_screenMarker.Checked);
            effectPreviewControl.setLayerMarkerEnabled(this.sbToolStripButton_layerMarker.Checked);
            effectPreviewControl.setTargetEnabled(this.sbToolStripButton_target.Checked);
            effectPreviewControl.setBackgroundEnabled(this.sbToolStripButton_background.Checked);
            effectPreviewControl.doLoop = this.sbToolStripButton_loop.Checked;

            this.effectSourceList = EffectTool.selfDef.catalog.getFilteredItemList(typeof(Texture), true);

            SetProperties(PropType.PROP_NONE);

            reflectFromRom();

            this.dataGridView_timeline.CurrentCell = this.dataGridView_timeline.Rows[ROW_NODE_START].Cells[0];

            // KeyPreview lets the form's KeyDown see shortcuts before the focused child control
            // does.
            this.ParentForm.KeyPreview = true;
            this.ParentForm.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ParentForm_KeyDown);
        }

        /// <summary>
        /// For each ResourceItem added, adds a row to the cell-type table or the sound table
        /// depending on its type signature; other signatures and objects that are not ResourceItems
        /// are ignored.
        /// </summary>
        internal void UpdateData(List<Object> inAddList)
        {
            foreach (var obj in inAddList)
            {
                ResourceItem ri = obj as ResourceItem;
                if(ri != null)
                {
                    switch (Yukar.Common.Catalog.getSignatureFromType(obj.GetType()))
                    {
                        case 4387:
                            Util.AddDataTable(EffectTool.selfDef.catalog, dataTableCellType, ri.guId);
                            break;
                        case 4400:
                            Util.AddDataTable(EffectTool.selfDef.catalog, datatableSE, ri.guId);
                            break;
                    }
                }
            }
        }
        #endregion

        #region Label and TrackBar for play time
        /// <summary>
        /// Converts a frame count at 60 frames per second into hours, minutes, seconds and
        /// milliseconds. Example: frame 3725 gives 62083 ms, 62 s and 1 min, shown as 0 h, 1 min, 2
        /// s and 83 ms.
        /// </summary>
        void updatePlayTimeLabel(int inFrame)
        {
            var totalMillSecond = inFrame * 1000 / 60;
            var totalSecond = totalMillSecond / 1000;
            var totalMinutes = totalSecond / 60;
            var hour = totalMinutes / 60;

            this.toolStripLabel_playTime.Text = string.Format(Resources.str_playTimeFormat, hour, totalMinutes % 60, totalSecond % 60, totalMillSecond % 1000);
        }

        /// <summary>
        /// The track bar maximum becomes the timing of the last timeline frame, and a negative
        /// inFrame leaves the position unchanged; the bar is repainted only when either value
        /// changed. Play and stop are enabled only with more than one frame, and rom.timeline must
        /// hold at least one frame.
        /// </summary>
        void updatePlayTimeTrackBar(int inFrame)
        {
            var needInvalidate = false;
            var lastFrame = rom.timeline[rom.timeline.Count - 1].timing;

            if (this.sbTrackBar_playTime.Maximum != lastFrame)
            {
                this.sbTrackBar_playTime.Maximum = lastFrame;
                needInvalidate = true;
            }
            if (inFrame >= 0 && this.sbTrackBar_playTime.Value != inFrame)
            {
                this.sbTrackBar_playTime.Value = inFrame;
                needInvalidate = true;
            }
            if (needInvalidate) this.sbTrackBar_playTime.Invalidate();

            var enabled = rom.timeline.Count > 1;
            this.sbToolStripButton_play.Enabled = enabled;
            this.sbToolStripButton_stop.Enabled = enabled;
        }
        #endregion Label and TrackBar for play time

        #region sync timeline
        /// <summary>
        /// Picks the last frame whose timing is at or before the track bar position, stopping at
        /// the first later one, which relies on timings being in ascending order. Example: timings
        /// 0, 10, 25 and position 12 give index 1.
        /// </summary>
        void syncTimelineCell()
        {
            syncing = true;

            // find current showing frame
            var tempFrame = sbTrackBar_playTime.Value;
            int index = -1;
            for (int i = 0; i < rom.timeline.Count; i++)
            {
                var frame = rom.timeline[i];
                if (frame.timing <= tempFrame)
                {
                    index = i;
                }
                else if (tempFrame < frame.timing)
                {
                    break;
                }
            }

            // fit the found to timeline
            if (index >= 0)
            {
                // The matching column is selected and the property grid cleared; with no frame at
                // or before the position the selection is left as it was.
                dataGridView_timeline.ClearSelection();
                selectTimelineColumn(index);
                SetProperties(PropType.PROP_NONE);
            }

            syncing = false;
        }
        #endregion sync timeline

        #region preview event
        /// <summary>
        /// While playing, only the label and track bar follow the preview; once stopped, the play
        /// button is reset and the timeline selection jumps to the frame under the track bar.
        /// </summary>
        void onFrameChanged(int inFrame)
        {
            updatePlayTimeLabel(inFrame);
            updatePlayTimeTrackBar(inFrame);
            if (!effectPreviewControl.isPlaying)
            {
                updatePlayButton(effectPreviewControl.isPlaying);
                syncTimelineCell();
            }
        }
        /// <summary>
        /// The image is swapped in both states; while playing the text changes only if the designer
        /// text had a second part.
        /// </summary>
        void updatePlayButton(bool inIsPlaying)
        {
            if (inIsPlaying)
            {
                if (playButtonTexts.Length > 1)
                {
                    sbToolStripButton_play.Text = playButtonTexts[1];
                }
                sbToolStripButton_play.Image = Resources.pause;
            }
            else
            {
                sbToolStripButton_play.Text = playButtonTexts[0];
                sbToolStripButton_play.Image = Resources.play;
            }
        }

        private void EffectPreviewControl_KeyUp(object sender, KeyEventArgs e)
        {
            // Undo操作
            pushUndo(true);
        }

        private void EffectPreviewControl_MouseUp(object sender, MouseEventArgs e)
        {
            // Undo操作
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
                pushUndo(true);
        }

        /// <summary>
        /// Shortcuts are ignored while a timeline cell is being edited, so the keys reach the
        /// editing control instead.
        /// </summary>
        private void ParentForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (this.dataGridView_timeline.EditingControl != null)
            {   // 編集中のときはUndo/Redo/Copy等を行わない
                return;
            }

            // Read-only (system) motions take no editing shortcuts.
            if (e.Control && dataGridView_timeline.IsEdit) {
                // copyInfo decides what Ctrl+C, V and X do: no column blocks them all, and no row
                // makes the whole frame the target, in which case cut becomes a frame delete.
                bool isClipboad = copyInfo.tmpColumn < 0;
                bool isFrame = copyInfo.tmpRow < 0;
                switch (e.KeyCode)
                {
                    case Keys.W:// close
                        // nop for expansion
                        break;
                    case Keys.Z:// undo
                        doUndo();
                        break;
                    case Keys.Y:// redo
                        doRedo();
                        break;
                    case Keys.C:// copy
                        if (!isClipboad) doCopy();
                        break;
                    case Keys.V:// paste
                        // Paste also follows the toolbar paste button's Enabled state.
                        if (!isClipboad && sbToolStripButton_paste.Enabled) doPaste(isFrame);
                        break;
                    case Keys.X:// cut
                        if (!isClipboad)
                        {
                            if (isFrame)
                            {
                                doDelete(true);
                            }
                            else
                            {
                                doCut();
                            }
                        }
                        break;
                }
            }

            // Space toggles playback through the play button's click handler regardless of edit
            // permission, but only with no modifier key held.
            if (!e.Control && !e.Shift && !e.Alt && e.KeyCode == Keys.Space)
            {
                sbToolStripButton_play_Click(null, null);
            }
        }
        #endregion preview event

        public override void onActive()
        {
            effectPreviewControl.onActive();
        }

        /// <summary>
        /// Shuts down the preview and disposes the cached image, then rewrites rom.graphics to hold
        /// only GUIDs that some node's cell references, renumbering each graphicIndex to match, and
        /// finally removes nodes that report isEmpty. Cells whose index is out of range keep it
        /// unchanged and add no entry.
        /// </summary>
        public override void onClose()
        {
            effectPreviewControl.onClose();

            if (currentImage != null)
            {
                currentImage.Dispose();
                currentImage = null;
            }

            // Example: graphics g0, g1, g2 with cells using only indices 0 and 2: g1 is dropped
            // and each cell gets its GUID's position in the dictionary's enumeration order. Two
            // indices holding the same GUID collapse into one entry.
            Dictionary<Guid, List<NSprite.CellDef>> dic = new Dictionary<Guid, List<NSprite.CellDef>>();
            foreach (var frame in this.rom.timeline)
            {
                foreach (var node in frame.nodes)
                {
                    if (node.cell != null && node.cell.graphicIndex >= 0 && node.cell.graphicIndex < this.rom.graphics.Count)
                    {
                        var guid = this.rom.graphics[node.cell.graphicIndex];
                        if (!dic.ContainsKey(guid))
                        {
                            dic.Add(guid, new List<NSprite.CellDef>());
                        }
                        dic[guid].Add(node.cell);
                    }
                }
            }
            int index = 0;
            this.rom.graphics.Clear();
            foreach (var pair in dic)
            {
                this.rom.graphics.Add(pair.Key);
                foreach (var cell in pair.Value)
                {
                    cell.graphicIndex = index;
                }
                index++;
            }
            foreach (var frame in this.rom.timeline)
            {
                // Walks backwards so RemoveAt does not shift entries still to be checked.
                for (int i = frame.nodes.Count - 1; i >= 0; i--)
                {
                    if (frame.nodes[i].isEmpty())
                    {
                        frame.nodes.RemoveAt(i);
                    }
                }
            }
        }
        #region reflect
        /// <summary>
        /// Raises loading while the caption, the target-position combo and the timeline grid are
        /// refreshed from rom; the combo index is the numeric value of rom.origPos.
        /// </summary>
        public override void reflectFromRom()
        {
            loading = true;

            // set caption title
            var captionTitle = Resources.str_AnimationPreview + " - " + rom.name;
            this.captionBar_title.Text = captionTitle;

            // combobox
            toolStripComboBox_targetPosition.SelectedIndex = (int)rom.origPos;

            UpdateTimelineView();
            loading = false;
        }
        /// <summary>
        /// Queues reflectFromRom through the grid's BeginInvoke, so it runs on the UI thread after
        /// the current event handler returns rather than rebuilding the grid mid-event.
        /// </summary>
        void requestReflectFromRom()
        {
            dataGridView_timeline.BeginInvoke(new Action(() =>
            {
                reflectFromRom();
            }));
        }

        /// <summary>
        /// By default snapshots rom for undo first, then unloads the preview's images and hands it
        /// rom again so it redraws from the current data.
        /// </summary>
        void reflectToPreview(bool inPushUndo = true)
        {
            if (inPushUndo)
            {
                pushUndo();
            }
            effectPreviewControl.unloadImages();
            effectPreviewControl.setRom(rom);
            effectPreviewControl.Refresh();
        }
        #endregion
    }
}
