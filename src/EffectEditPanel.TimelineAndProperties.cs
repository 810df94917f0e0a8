/*
 * Keeps a timeline grid and a property grid in step with an effect's data. Frames become columns,
 * fixed rows carry timing, length, sound and flashes, and each layer gets a row listing its
 * property changes. A selection goes through SetProperties, which shows the rows for that kind of
 * item, loads an editable node, and fills its unset properties from the layer's recent state. It
 * then calls UpdateCellImage and UpdateEditableState to bound and lock the dependent rows. Toolbar
 * handlers add or drop the last frame or layer, then push the change with reflectToRom,
 * requestReflectFromRom and reflectToPreview.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
//netフレームワーク4.5の非同期処理

using System.Windows.Forms;

using Yukar.Common;
using Yukar.Common.Resource;
using Yukar.Engine;
using Yukar.Tool;
using static Yukar.Common.Resource.NSprite;
using Texture = Yukar.Common.Resource.Texture;
using Util = Yukar.Common.Util;
using Yukar.Common.Rom;

namespace EffectEditorPlugin
{
    public partial class EffectEditPanel : EditPanel
    {
        /// <summary>
        /// Stores the name on the effect data; the tab text is the localized effect label, " : ",
        /// then the name.
        /// </summary>
        public override void setTabName(string name)
        {
            rom.name = name;
            base.setTabName(Properties.Resources.str_Effect + " : " + name);
        }

        /// <summary>
        /// Rebuilds the timeline grid from rom: one column per frame, fixed rows before
        /// ROW_NODE_START, then one row per layer. Row heights are measured with auto-size on, then
        /// frozen.
        /// </summary>
        void UpdateTimelineView()
        {
            // Auto-size to displayed cells stays on while values are written, so multi-line layer
            // cells grow; it is switched off at the end once the heights are captured.
            dataGridView_timeline.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCells;

            // Must run before layer cells are filled, because Image entries index into
            // graphics_names.
            updateGraphicList();

            // Columns are only added or removed at the end until the count equals the frame count,
            // so existing columns keep their settings.
            if (rom.timeline.Count > dataGridView_timeline.ColumnCount)
            {
                while (rom.timeline.Count > dataGridView_timeline.ColumnCount)
                {
                    int colIdx = dataGridView_timeline.Columns.Add("frame"+ dataGridView_timeline.ColumnCount, "");
                    dataGridView_timeline.Columns[colIdx].SortMode = DataGridViewColumnSortMode.NotSortable;
                    // The column just added is the last one, so this sets its width.
                    dataGridView_timeline.Columns[dataGridView_timeline.ColumnCount - 1].Width = FRAME_WIDTH;
                }
            }
            else if (rom.timeline.Count < dataGridView_timeline.ColumnCount)
            {
                while (rom.timeline.Count < dataGridView_timeline.ColumnCount)
                {
                    dataGridView_timeline.Columns.RemoveAt(dataGridView_timeline.ColumnCount - 1);
                }
            }
            // Rows are only grown here; header texts and header width are set only when rows are
            // added. The layer toolbar handler removes rows.
            if (ROW_NODE_START + rom.nodeNum > dataGridView_timeline.RowCount)
            {
                dataGridView_timeline.Rows.Add(ROW_NODE_START + rom.nodeNum - dataGridView_timeline.RowCount);
                // Header names come from one resource string: 0 is the corner, 1 timing, 2 sound,
                // 3 screen flash, 4 target flash, and 5 the frame-length row if the string has a
                // sixth part, otherwise that header stays blank.
                string[] columns = Properties.Resources.str_SpriteToolColumnNames.Split(Global.SEPARATOR_ITEM);
                dataGridView_timeline.TopLeftHeaderCell.Value = columns[0];
                dataGridView_timeline.Rows[ROW_TIMING].HeaderCell.Value = columns[1];
                dataGridView_timeline.Rows[ROW_FRAME].HeaderCell.Value = columns.Length > 5 ? columns[5] : "";
                dataGridView_timeline.Rows[ROW_SE].HeaderCell.Value = columns[2];
                dataGridView_timeline.Rows[ROW_SCREEN_FLASH].HeaderCell.Value = columns[3];
                dataGridView_timeline.Rows[ROW_TARGET_FLASH].HeaderCell.Value = columns[4];
                dataGridView_timeline.AutoResizeRowHeadersWidth(DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders);
                // After fitting the header text, room is added equal to one eye icon width plus
                // half a lock icon width.
                dataGridView_timeline.RowHeadersWidth += Properties.Resources._24_eyeopen.Width + Properties.Resources._24_unlock.Width/2;
            }
            refreshLayerNames();

            // Tooltips split on '|': the first goes to the corner cell and each next one to the
            // next row. When the running index reaches ROW_NODE_START, that text is copied to
            // every remaining row, so all layer rows share it. Any later parts fall past the last
            // row and are ignored.
            int rowIdx = -1;
            foreach (string tip in Properties.Resources.str_TimelineTooltip.Split('|'))
            {
                if (rowIdx < 0)
                {
                    dataGridView_timeline.TopLeftHeaderCell.ToolTipText = tip;
                }
                else if (rowIdx < dataGridView_timeline.Rows.Count)
                {
                    dataGridView_timeline.Rows[rowIdx].HeaderCell.ToolTipText = tip;
                }
                if (rowIdx >= ROW_NODE_START)
                {
                    while (rowIdx < dataGridView_timeline.Rows.Count)
                    {
                        dataGridView_timeline.Rows[rowIdx].HeaderCell.ToolTipText = tip;
                        rowIdx++;
                    }
                }
                rowIdx++;
            }

            // Timing and frame-length rows get numeric cells. A new cell is created only when the
            // existing one isn't numeric, so repeated calls keep the cells. Every other row is
            // read-only.
            foreach (DataGridViewRow row in dataGridView_timeline.Rows)
            {
                switch (row.Index)
                {
                case ROW_TIMING:
                case ROW_FRAME:
                    bool isStartRow = row.Index == ROW_TIMING;
                    for (int i = 0; i < row.Cells.Count; i++)
                    {
                        SBControl.SBDataGridViewNumericUpDownCell cell = row.Cells[i] as SBControl.SBDataGridViewNumericUpDownCell;
                        bool isNewCell = (cell == null);
                        if (isNewCell) cell = new SBControl.SBDataGridViewNumericUpDownCell();
                        if (isStartRow)
                        {
                            // The first frame's start is fixed at 0 and made read-only below;
                            // later starts range from 1 to 35999.
                            cell.MinValue = (i == 0 ? 0 : 1);
                            cell.MaxValue = 35999;
                        }
                        else
                        {
                            cell.MinValue = 1;
                            // The last frame has no next start to measure against, so its length
                            // is pinned to 1 and its cell made read-only, matching the 1 shown for
                            // it below.
                            cell.MaxValue = (i == row.Cells.Count-1 ? 1 : 35999);
                        }
                        cell.Increment = 1;
                        cell.DecimalPlaces = 0;
                        if (isNewCell) row.Cells[i] = cell;
                    }
                    if (isStartRow)
                    {
                        row.Cells[0].ReadOnly = true;
                    }
                    else
                    {
                        row.Cells[row.Cells.Count-1].ReadOnly = true;
                    }
                    break;
                default:
                    for (int i = 0; i < row.Cells.Count; i++)
                    {
                        row.Cells[i].ReadOnly = true;
                    }
                    break;
                }
            }
            // パネルの表示を更新
            int idx = 0;
            // The column index idx advances with f, so column f shows frame f.
            for (int f = 0; f < rom.timeline.Count; f++)
            {
                Frame frame = rom.timeline[f];
                // The header shows timing divided by 60, rounded to two places: timing 90 gives
                // 1.5, timing 100 gives 1.67.
                dataGridView_timeline.Columns[idx].HeaderText = Math.Round(frame.timing/60.0f, 2).ToString();
                dataGridView_timeline.Rows[ROW_TIMING].Cells[idx].Value = frame.timing;
                // The length is the gap to the next frame's start: timings 0, 30 and 45 give 30,
                // 15 and then 1 for the last frame.
                dataGridView_timeline.Rows[ROW_FRAME].Cells[idx].Value = (f+1 < rom.timeline.Count ? rom.timeline[f+1].timing - frame.timing : 1);

                // Flash colours are shown as "r,g,b,a"; a frame without that flash gets an empty
                // cell.
                if (frame.screenFlash != null)
                {
                    dataGridView_timeline.Rows[ROW_SCREEN_FLASH].Cells[idx].Value = frame.screenFlash.color.r.ToString() + "," + frame.screenFlash.color.g.ToString() + "," +
                            frame.screenFlash.color.b.ToString() + "," + frame.screenFlash.color.a.ToString();
                }
                else
                {
                    dataGridView_timeline.Rows[ROW_SCREEN_FLASH].Cells[idx].Value = "";
                }
                if (frame.targetFlash != null)
                {
                    dataGridView_timeline.Rows[ROW_TARGET_FLASH].Cells[idx].Value = frame.targetFlash.color.r.ToString() + "," + frame.targetFlash.color.g.ToString() + "," +
                            frame.targetFlash.color.b.ToString() + "," + frame.targetFlash.color.a.ToString();
                }
                else
                {
                    dataGridView_timeline.Rows[ROW_TARGET_FLASH].Cells[idx].Value = "";
                }
                // Shows the catalog item name. If the id does not resolve to a SoundResource, the
                // cell keeps its previous value.
                if (frame.se != Guid.Empty)
                {
                    SoundResource soundRes = EffectTool.selfDef.catalog.getItemFromGuid(frame.se, false) as SoundResource;
                    if (soundRes != null)
                    {
                        dataGridView_timeline.Rows[ROW_SE].Cells[idx].Value = soundRes.name;
                    }
                }
                else
                {
                    dataGridView_timeline.Rows[ROW_SE].Cells[idx].Value = "";
                }
                // Clears every layer cell in this column first, because the loop below appends
                // text and writes only layers that have a node in this frame.
                for (int n = 0; n < rom.nodeNum; n++)
                {
                    dataGridView_timeline.Rows[ROW_NODE_START + n].Cells[idx].Value = "";
                }
                foreach (NSprite.NodeDef nodeDef in frame.nodes)
                {
                    // Layers are listed bottom-up: with 3 layers, index 2 lands on the first layer
                    // row and index 0 on the last row of the grid.
                    int rIdx = ROW_NODE_START + rom.nodeNum - nodeDef.index - 1;
                    DataGridViewRow row = dataGridView_timeline.Rows[rIdx];
                    bool isAdded = false;
                    // Walks the properties in PropertyIndex order and adds one line for each
                    // property that is set and not empty.
                    for (int pIdx = 0; pIdx < (int)PropertyIndex.Count; pIdx++)
                    {
                        string item = null;
                        switch((PropertyIndex)pIdx)
                        {
                        case PropertyIndex.Color:
                            // The `?.isEmpty == false` test skips both a missing definition and an
                            // empty one.
                            if (nodeDef.color?.isEmpty == false)
                            {
                                item = Properties.Resources.str_ColorChange + nodeDef.color.r.ToString() + "," +
                                        nodeDef.color.g.ToString()+ "," + nodeDef.color.b.ToString() + "," + nodeDef.color.a.ToString();
                            }
                            break;
                        case PropertyIndex.Location:
                            if (nodeDef.pos?.isEmpty == false)
                            {
                                item = Properties.Resources.str_PosChange + nodeDef.pos.x.ToString() + "," +
                                        nodeDef.pos.y.ToString() + "," + nodeDef.pos.z.ToString();
                            }
                            break;
                        case PropertyIndex.Scale:
                            if (nodeDef.scale?.isEmpty == false)
                            {
                                // Scale values are printed with a percent sign after each axis.
                                item = Properties.Resources.str_ScaleChange + nodeDef.scale.x.ToString() + "%," +
                                        nodeDef.scale.y.ToString() + "%";
                            }
                            break;
                        case PropertyIndex.Rotate:
                            if (nodeDef.rotate?.isEmpty == false)
                            {
                                item = Properties.Resources.str_RotateChange + nodeDef.rotate.angle.ToString() + "°";
                            }
                            break;
                        case PropertyIndex.Image:
                            // The index is checked against the loaded name list, which holds one
                            // name per entry of rom.graphics.
                            if (nodeDef.cell?.isEmpty == false && graphics_names.Count > nodeDef.cell.graphicIndex)
                            {
                                item = Properties.Resources.str_CellChange + graphics_names[nodeDef.cell.graphicIndex] +
                                        "," + nodeDef.cell.srcX.ToString() + "," + nodeDef.cell.srcY.ToString();
                            }
                            break;
                        }
                        if (!string.IsNullOrEmpty(item))
                        {
                            // A newline goes before every item but the first, so a cell with a
                            // colour and a position change reads as two lines.
                            if (isAdded)
                            {
                                DataGridViewCell cell = row.Cells[idx];
                                cell.Value = cell.Value?.ToString() + '\n';
                            }
                            DataGridViewCell c1 = row.Cells[idx];
                            c1.Value = c1.Value?.ToString() + item;
                            isAdded = true;
                        }
                    }
                }
                idx++;
            }
            // Layer rows are kept at least as tall as the eye icon. Heights are read while
            // auto-size is still active, then auto-size is turned off and the heights are written
            // back, so they stay fixed until the next rebuild.
            int headerTextHeight =  Properties.Resources._24_eyeopen.Height;
            int[] RowHeightArray = new int[dataGridView_timeline.RowCount];
            for (int i = 0; i < dataGridView_timeline.RowCount; i++)
            {
                DataGridViewRow row = dataGridView_timeline.Rows[i];
                RowHeightArray[i] = (i >= ROW_NODE_START && row.Height < headerTextHeight ? headerTextHeight : row.Height);
            }
            dataGridView_timeline.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            for (int i = 0; i < dataGridView_timeline.RowCount; i++)
            {
                dataGridView_timeline.Rows[i].Height = RowHeightArray[i];
            }
        }
        /// <summary>
        /// Rebuilds graphics_names from rom.graphics in the same order, one entry per id, so an
        /// Image node's graphicIndex indexes it directly.
        /// </summary>
        void updateGraphicList()
        {
            graphics_names.Clear();
            foreach (Guid childId in rom.graphics)
            {
                RomItem childItem = EffectTool.selfDef.catalog.getItemFromGuid(childId, false);
                if (childItem != null)
                {
                    graphics_names.Add(childItem.name);
                }
                else
                {
                    // An id that no longer resolves keeps its place, so the names line up with
                    // rom.graphics.
                    graphics_names.Add("");
                }
            }
        }
        /// <summary>
        /// Runs only when the current node has a cell. Disposes the old preview image, then loads
        /// the image of the texture the cell's graphicIndex points to and bounds the CellX and
        /// CellY property cells to that texture's slices. If the index is out of range or the id is
        /// not a Texture, both currentImage and currentTexture stay null and the bounds are left as
        /// they were.
        /// </summary>
        void UpdateCellImage()
        {
            // cell画像に関する動的なプロパティを更新
            if (currentNode != null && currentNode.cell != null)
            {
                if (currentImage != null)
                {
                    currentImage.Dispose();
                    currentImage = null;
                }
                currentTexture = null;
                if (currentNode.cell.graphicIndex >= 0 && currentNode.cell.graphicIndex < rom.graphics.Count)
                {
                    Guid imgGuid = rom.graphics[currentNode.cell.graphicIndex];
                    currentTexture = EffectTool.selfDef.catalog.getItemFromGuid(imgGuid, false) as Texture;
                }
                if (currentTexture != null)
                {
                    currentImage = Util.createImageWithoutLockFile(currentTexture.path);
                    // 選択したセルが切り替わった時、そのセルの数に整合するように座標の入力範囲をチェック
                    int col = 0, row = 0;
                    if (dataGridView_Properties.GetCellIndex("CellX", ref row, ref col))
                    {
                        SBControl.SBDataGridViewNumericUpDownCell x = dataGridView_Properties.Rows[row].Cells[col] as SBControl.SBDataGridViewNumericUpDownCell;
                        if (x != null)
                        {
                            // Largest column index. GRID uses hsliceParam - 1, so 4 gives 0..3.
                            // FIXED divides the image width by hsliceParam, so 256 / 64 - 1 = 3.
                            // Any other slicing allows only 0.
                            int dx = (currentTexture.slice == Texture.Slice.GRID ? currentTexture.hsliceParam - 1 :
                                    currentTexture.slice == Texture.Slice.FIXED ? currentImage.Width / currentTexture.hsliceParam - 1 : 0);
                            dataGridView_Properties.SetMinMaxCell(row, col, 0, dx);
                            // The cell value is read through its text with float.Parse and
                            // truncated. It is pulled down to the new maximum if a previous
                            // texture allowed more columns.
                            if ((int)float.Parse(x.Value.ToString()) > dx)
                            {
                                x.Value = dx;
                            }
                        }
                    }
                    if (dataGridView_Properties.GetCellIndex("CellY", ref row, ref col))
                    {
                        SBControl.SBDataGridViewNumericUpDownCell x = dataGridView_Properties.Rows[row].Cells[col] as SBControl.SBDataGridViewNumericUpDownCell;
                        if (x != null)
                        {
                            // Same rule for rows, with vsliceParam and the image height: a
                            // 128-pixel-high FIXED image with vsliceParam 32 gives 0..3.
                            int dy = (currentTexture.slice == Texture.Slice.GRID ? currentTexture.vsliceParam - 1 :
                                    currentTexture.slice == Texture.Slice.FIXED ? currentImage.Height / currentTexture.vsliceParam - 1 : 0);
                            dataGridView_Properties.SetMinMaxCell(row, col, 0, dy);
                            if ((int)float.Parse(x.Value.ToString()) > dy)
                            {
                                x.Value = dy;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Refills the property grid for the current selection type with new node data, keeping
        /// recentData from the last SetProperties call.
        /// </summary>
        void UpdateProperties(NSprite.NodeDef currentData)
        {
            SetProperties(propType, currentData, recentData);
        }
        /// <summary>
        /// Shows the property rows for one kind of selection and loads an editable NodeDef into the
        /// grid. data0 is the item: a FlashDef, a Guid for a sound, or a NodeDef. data1 is the
        /// layer's recent state, used to fill gaps. loading is set for the whole call; the layer
        /// handler below leaves rom untouched while it is set.
        /// </summary>
        void SetProperties(PropType inPropType, object data0 = null, object data1 = null)
        {
            loading = true;
            int rowIdx = -1, colIdx = -1;
            propType = inPropType;
            // currentNode is replaced on every call, so values from the previous selection never
            // carry over.
            currentNode = new Yukar.Common.Resource.NSprite.NodeDef();
            recentData = data1 as NSprite.NodeDef;

            // All rows are hidden, then each case reveals a block by position relative to named
            // anchor rows, so the grid's row order matters.
            for (int i = 0; i < dataGridView_Properties.Rows.Count; i++)
            {
                dataGridView_Properties.Rows[i].Visible = false;
            }
            dataGridView_Properties.Visible = true;
            pictureBox_image.Visible = false;
            currentTexture = null;
            if (currentImage != null)
            {
                currentImage.Dispose();
                currentImage = null;
            }
            switch (propType)
            {
            case PropType.PROP_FLASH:
                NSprite.FlashDef flash = data0 as NSprite.FlashDef;
                if (flash != null)
                {
                    currentNode.color = flash.color;
                }
                // For a flash, rows 0 to two before PosDefType are shown. The loop stops at rowIdx
                // - 1, so the row just before the anchor stays hidden as well.
                if (dataGridView_Properties.GetCellIndex("PosDefType", ref rowIdx, ref colIdx))
                {
                    for (int row = 0; row < rowIdx-1; row++)
                    {
                        dataGridView_Properties.Rows[row].Visible = true;
                    }
                }
                break;
            case PropType.PROP_SE:
                // data0 must be a boxed Guid here; unboxing throws on null or on any other type.
                currentNode.SE = (Guid)data0;
                if (dataGridView_Properties.GetCellIndex("SE", ref rowIdx, ref colIdx))
                {
                    // For a sound, rows from the one before SE to the end of the grid are shown.
                    for (int row = rowIdx-1; row < dataGridView_Properties.Rows.Count; row++)
                    {
                        dataGridView_Properties.Rows[row].Visible = true;
                    }
                }
                break;
            case PropType.PROP_NODE:
                NodeDef node = data0 as NSprite.NodeDef;
                // For a node, rows 0 to two before SE are shown, then some are hidden by layer
                // type: on a Screen layer rows up to two before PosDefType are hidden again, and
                // on other layers only the Invert row is hidden.
                if (dataGridView_Properties.GetCellIndex("SE", ref rowIdx, ref colIdx))
                {
                    for (int row = 0; row < rowIdx-1; row++)
                    {
                        dataGridView_Properties.Rows[row].Visible = true;
                    }
                }
                // node must be non-null here, since its index is read directly.
                if (rom.getLayerInfo(node.index).type == LayerSettings.LayerType.Screen)
                {
                    if (dataGridView_Properties.GetCellIndex("PosDefType", ref rowIdx, ref colIdx))
                    {
                        for (int row = 0; row < rowIdx - 1; row++)
                        {
                            dataGridView_Properties.Rows[row].Visible = false;
                        }
                    }
                }
                else if (dataGridView_Properties.GetCellIndex("Invert", ref rowIdx, ref colIdx))
                {
                    dataGridView_Properties.Rows[rowIdx].Visible = false;
                }
                // Edits go to a new NodeDef built from node, not to the frame's node itself.
                currentNode = new NSprite.NodeDef(node);
                if (recentData != null)
                {
                    // Each property the node does not set is filled from recentData with a new
                    // definition, so the grid shows the value in effect at this frame.
                    if (node.color == null && recentData.color != null)
                    {
                        currentNode.color = new ColorDef(recentData.color);
                    }
                    if (node.pos == null && recentData.pos != null)
                    {
                        currentNode.pos = new PosDef(recentData.pos);
                    }
                    if (node.scale == null && recentData.scale != null)
                    {
                        currentNode.scale = new ScaleDef(recentData.scale);
                    }
                    if (node.rotate == null && recentData.rotate != null)
                    {
                        currentNode.rotate = new RotateDef(recentData.rotate);
                    }
                    if (node.cell == null && recentData.cell != null)
                    {
                        currentNode.cell = new CellDef(recentData.cell);
                        // graphicIndex -1 fails UpdateCellImage's range check, so no image is
                        // loaded for an inherited cell.
                        currentNode.cell.graphicIndex = -1;
                    }
                }
                pictureBox_image.Visible = true;
                break;
            }
            // PROP_PROPERTIES shows no node in the grid; BeginEdit receives the graphic id list
            // before the node becomes the grid's EditData.
            if (propType != PropType.PROP_PROPERTIES)
            { 
                currentNode.BeginEdit(rom.graphics);
                dataGridView_Properties.EditData = currentNode;
                if (propType == PropType.PROP_NODE)
                {
                    NSprite.NodeDef node = data0 as NSprite.NodeDef;
                    // For properties filled from recentData, the type selectors are set back to 0,
                    // or Guid.Empty for the cell. UpdateEditableState then makes their value rows
                    // read-only, so inherited values are shown but not edited as if set on this
                    // frame.
                    if (recentData != null)
                    {
                        if (node.color == null && dataGridView_Properties.GetCellIndex("ColorDefType", ref rowIdx, ref colIdx))
                        {
                            dataGridView_Properties.Rows[rowIdx].Cells[colIdx].Value = 0;
                        }
                        if (node.cell == null && dataGridView_Properties.GetCellIndex("CellDefType", ref rowIdx, ref colIdx))
                        {
                            dataGridView_Properties.Rows[rowIdx].Cells[colIdx].Value = Guid.Empty;
                        }
                        if (node.pos == null && dataGridView_Properties.GetCellIndex("PosDefType", ref rowIdx, ref colIdx))
                        {
                            dataGridView_Properties.Rows[rowIdx].Cells[colIdx].Value = 0;
                        }
                        if (node.scale == null && dataGridView_Properties.GetCellIndex("ScaleDefType", ref rowIdx, ref colIdx))
                        {
                            dataGridView_Properties.Rows[rowIdx].Cells[colIdx].Value = 0;
                        }
                        if (node.rotate == null && dataGridView_Properties.GetCellIndex("RotateDefType", ref rowIdx, ref colIdx))
                        {
                            dataGridView_Properties.Rows[rowIdx].Cells[colIdx].Value = 0;
                        }
                    }
                    UpdateCellImage();
                }
                UpdateEditableState();
            }
            // The splitter is placed one pixel below the total height of the visible rows; with no
            // visible row the grid is hidden instead.
            int height = 0;
            foreach (DataGridViewRow row in dataGridView_Properties.Rows)
            {
                if (row.Visible)
                {
                    height += row.Height;
                }
            }
            if (height == 0)
            {
                dataGridView_Properties.Visible = false;
            }
            else
            {
                splitContainer2.SplitterDistance = height + 1;
            }
            loading = false;
        }
        /// <summary>
        /// Sets read-only on column 1 of the row, the opposite of enable.
        /// </summary>
        void EnableEditState(int rowIndex, bool enable)
        {
            dataGridView_Properties.SetReadOnlyValue(rowIndex, 1, !enable);
        }
        /// <summary>
        /// Each selector row is followed by its value rows: 4 for colour, 3 for position, 2 for
        /// scale and 1 for rotation. A selector reading 0 makes those rows read-only; any other
        /// value makes them editable. Hidden selectors are skipped. CellX and CellY are read-only
        /// when the selected texture allows only index 0 on that axis.
        /// </summary>
        void UpdateEditableState()
        {
            int rowColorDefType = 0, colColorDefType = 0;
            int rowPosDefType = 0, colPosDefType = 0;
            int rowScaleDefType = 0, colScaleDefType = 0;
            int rowRotateDefType = 0, colRotateDefType = 0;
            int rowCellDefType = 0, colCellDefType = 0;

            if (dataGridView_Properties.GetCellIndex("ColorDefType", ref rowColorDefType, ref colColorDefType) && dataGridView_Properties.Rows[rowColorDefType].Visible)
            {
                // The selector is read through its text, parsed as float and truncated, so "1" and
                // "1.0" both give 1.
                int colorDefType = (int)float.Parse(dataGridView_Properties.Rows[rowColorDefType].Cells[colColorDefType].Value.ToString());
                for (int i = 0; i < 4; i++)
                {
                    EnableEditState(rowColorDefType+1+i, colorDefType != 0);
                }
            }
            if (dataGridView_Properties.GetCellIndex("PosDefType", ref rowPosDefType, ref colPosDefType) && dataGridView_Properties.Rows[rowPosDefType].Visible)
            {
                int posDefType = (int)float.Parse(dataGridView_Properties.Rows[rowPosDefType].Cells[colPosDefType].Value.ToString());
                for (int i = 0; i < 3; i++)
                {
                    EnableEditState(rowPosDefType+1+i, posDefType != 0);
                }
            }
            if (dataGridView_Properties.GetCellIndex("ScaleDefType", ref rowScaleDefType, ref colScaleDefType) && dataGridView_Properties.Rows[rowScaleDefType].Visible)
            {
                int scaleDefType= (int)float.Parse(dataGridView_Properties.Rows[rowScaleDefType].Cells[colScaleDefType].Value.ToString());
                for (int i = 0; i < 2; i++)
                {
                    EnableEditState(rowScaleDefType+1+i, scaleDefType != 0);
                }
            }
            if (dataGridView_Properties.GetCellIndex("RotateDefType", ref rowRotateDefType, ref colRotateDefType) && dataGridView_Properties.Rows[rowRotateDefType].Visible)
            {
                int rotateDefType = (int)float.Parse(dataGridView_Properties.Rows[rowRotateDefType].Cells[colRotateDefType].Value.ToString());
                for (int i = 0; i < 1; i++)
                {
                    EnableEditState(rowRotateDefType+1+i, rotateDefType != 0);
                }
            }
            if (dataGridView_Properties.GetCellIndex("CellDefType", ref rowCellDefType, ref colCellDefType) && dataGridView_Properties.Rows[rowCellDefType].Visible)
            {
                // A value that isn't a Guid counts as Guid.Empty, which resolves to no texture and
                // leaves dx and dy at 0, locking both coordinates.
                System.Guid gCellDefType = (dataGridView_Properties.Rows[rowCellDefType].Cells[colCellDefType].Value is System.Guid ? (System.Guid)dataGridView_Properties.Rows[rowCellDefType].Cells[colCellDefType].Value : System.Guid.Empty);
                Texture texture = EffectTool.selfDef.catalog.getItemFromGuid(gCellDefType, false) as Texture;
                int dx = 0;
                int dy = 0;
                if (texture != null)
                {
                    // Same maximum as in UpdateCellImage: a GRID texture with vsliceParam 1 gives
                    // dy 0, so CellY becomes read-only.
                    dx = (texture.slice == Texture.Slice.GRID ? texture.hsliceParam - 1 :
                            texture.slice == Texture.Slice.FIXED ? currentImage.Width / texture.hsliceParam - 1 : 0);
                    dy = (texture.slice == Texture.Slice.GRID ? texture.vsliceParam - 1 :
                            texture.slice == Texture.Slice.FIXED ? currentImage.Height / texture.vsliceParam - 1 : 0);
                }
                dataGridView_Properties.SetReadOnlyValue("CellX", dx == 0);
                dataGridView_Properties.SetReadOnlyValue("CellY", dy == 0);
            }
        }

        /// <summary>
        /// Works out the state of layer index at frame by walking the timeline in list order and
        /// keeping the last value set for each property. Unset properties start from defaults:
        /// scale 100 on both axes and linear interpolation for position, scale and rotation.
        /// Returns null unless more than one of the walked frames gave a node.
        /// </summary>
        private NodeDef makeRecentNode(byte index, Frame frame)
        {
            NodeDef recent = new NodeDef();
            recent.cell = new CellDef();
            recent.color = new ColorDef();
            recent.pos = new PosDef();
            recent.scale = new ScaleDef();
            recent.rotate = new RotateDef();
            recent.scale.x = 100;
            recent.scale.y = 100;
            recent.pos.interpolate = InterpolateType.Linear;
            recent.scale.interpolate = InterpolateType.Linear;
            recent.rotate.interpolate = InterpolateType.Linear;

            int count = 0;
            foreach (Frame f in rom.timeline)
            {
                // The walk stops at the first frame whose timing exceeds the target, so frames
                // listed after it are not seen.
                if (f.timing > frame.timing)
                {
                    break;
                }
                NodeDef nd = f.getNode(index, true);
                if (nd != null)
                {
                    if (nd.cell != null)
                    {
                        // The recent node holds the frames' own definition objects; SetProperties
                        // builds new definitions from them before editing.
                        recent.cell = nd.cell;
                    }
                    if (nd.color != null)
                    {
                        recent.color = nd.color;
                    }
                    if (nd.pos != null)
                    {
                        recent.pos = nd.pos;
                    }
                    if (nd.scale != null)
                    {
                        recent.scale = nd.scale;
                    }
                    if (nd.rotate != null)
                    {
                        recent.rotate = nd.rotate;
                    }
                    count++;
                }
            }
            // With the layer set at timings 0 and 30 and the target at 45, count is 2 and the
            // state is returned; with the target at 0, count is 1 and null comes back.
            return (count > 1 ? recent : null);
        }


        #region ツールバーイベント


        /// <summary>
        /// A left click appends a frame. Any other button removes the last frame, asking first if
        /// it holds anything. The change is then pushed to the data, the preview and the play-time
        /// bar.
        /// </summary>
        private void sbToolStripButton_addFrame_MouseDown(object sender, MouseEventArgs e)
        {
            // Runs the rename box's leave handler first, as if focus had left it.
            sbTextBox_rename_Leave(null, null);
            if (e.Button == MouseButtons.Left)
            {
                if (dataGridView_timeline.ColumnCount >= 1)
                {
                    // The current last column is about to stop being last, so its length cell
                    // becomes editable.
                    dataGridView_timeline.Rows[ROW_FRAME].Cells[dataGridView_timeline.ColumnCount - 1].ReadOnly = false;
                }
                rom.getFrame(rom.timeline.Count, true);
            }
            else
            {
                // The last frame stays: the editor needs one.
                if (rom.timeline.Count <= 1)
                {
                    return;
                }
                Frame frame = rom.getFrame(rom.timeline.Count - 1, true);
                // An empty frame is removed without asking; otherwise Cancel leaves the timeline
                // unchanged.
                if (!frame.isEmpty() && MessageBox.Show(this, string.Format(EffectEditorPlugin.Properties.Resources.str_DeleteCatalogItem, Properties.Resources.str_Frame + frame.timing.ToString()), EffectEditorPlugin.Properties.Resources.str_Caution, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                {
                    return;
                }
                rom.timeline.RemoveAt(rom.timeline.Count - 1);
                if (dataGridView_timeline.ColumnCount >= 2)
                {
                    // The grid has not shrunk yet, so ColumnCount - 2 is the new last column; its
                    // length cell becomes read-only, as UpdateTimelineView requires.
                    dataGridView_timeline.Rows[ROW_FRAME].Cells[dataGridView_timeline.ColumnCount - 2].ReadOnly = true;
                }
            }
            reflectToRom();
            requestReflectFromRom();
            reflectToPreview(true);
            updatePlayTimeTrackBar(-1);

            syncTimelineCell();
        }

        /// <summary>
        /// Asks before deleting a layer. The layer is named by its stored name, or by the layer
        /// label plus its 1-based number, so index 2 gives the label followed by "3". Returns true
        /// only on OK.
        /// </summary>
        bool ConfirmDelete(int inLayerIdx)
        {
            string layerName = rom.getLayerName(inLayerIdx);
            if (string.IsNullOrEmpty(layerName)) layerName = Properties.Resources.str_Layer + (inLayerIdx + 1).ToString();
            return MessageBox.Show(this, string.Format(EffectEditorPlugin.Properties.Resources.str_DeleteCatalogItem,
                layerName), EffectEditorPlugin.Properties.Resources.str_Caution, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK;
        }

        private void sbToolStripButton_addLayer_MouseDown(object sender, MouseEventArgs e)
        {
            sbTextBox_rename_Leave(null, null);
            // Left click adds a layer and right click removes the last one; other buttons do
            // nothing. The count stays between 1 and 32.
            int newNodeNum = rom.nodeNum + (e.Button == MouseButtons.Left ? 1 : -1);
            if (newNodeNum <= 0 || newNodeNum > 32)
            {
                return;
            }
            // This test runs after the range test, so a middle click with one layer is already
            // rejected there.
            if (e.Button != MouseButtons.Left && e.Button != MouseButtons.Right)
            {
                return;
            }
            if (e.Button == MouseButtons.Right)
            {
                int layerIdx = rom.nodeNum - 1;
                // An empty top layer is removed without asking.
                if (!rom.isEmpty(rom.nodeNum - 1) && !ConfirmDelete(layerIdx))
                {
                    return;
                }
                if (layerIdx < rom.layers.Count) rom.layers.RemoveAt(layerIdx);
                dataGridView_timeline.Rows.RemoveAt(dataGridView_timeline.RowCount - 1);
            }
            else
            {
                // Adds rows until the count reaches ROW_NODE_START + newNodeNum, which is one row
                // in the normal case.
                dataGridView_timeline.Rows.Add(ROW_NODE_START + newNodeNum - dataGridView_timeline.RowCount);
            }

            // While loading is set, only the grid rows change; nodeNum and the frames are left as
            // they are.
            if (!loading)
            {
                rom.nodeNum = newNodeNum;
                foreach (Frame f in rom.timeline)
                {
                    // Walks backwards so RemoveAt does not skip the following entry. Nodes whose
                    // layer index no longer exists are dropped: going from 3 layers to 2 removes
                    // every index-2 node.
                    for (int i = f.nodes.Count - 1; i >= 0; i--)
                    {
                        if (f.nodes[i].index >= rom.nodeNum)
                        {
                            f.nodes.RemoveAt(i);
                        }
                    }
                }
                reflectToRom();
                requestReflectFromRom();
                reflectToPreview(true);
                refreshLayerNames();
            }
        }

        #endregion

    }
}
