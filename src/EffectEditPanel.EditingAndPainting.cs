/*
 * Handles the effect editor's frame and layer editing, node dragging in the preview, the playback
 * and scale toolbar, the property grid, and the drawing of the texture cell picker and the layer
 * row headers. Each edit changes this.rom, which holds the timeline of frames with their nodes,
 * the layer settings and nodeNum. Afterwards reflectToRom, reflectFromRom or
 * requestReflectFromRom, and reflectToPreview bring the grid and the preview back in line with it.
 * Context menu actions read the clicked cell from copyInfo.tmpColumn and copyInfo.tmpRow. Property
 * edits are written to the frame and node chosen by currentColIndex, currentRowIndex, currentNode
 * and propType. Grid rows for nodes run bottom-up, so a node index is nodeNum - (row -
 * ROW_NODE_START) - 1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SBControl;
using Yukar.Common;
using Yukar.Common.Resource;
using Yukar.Common.Rom;
using Yukar.Engine;
using Yukar.Engine.EffectDrawer;
using Yukar.Tool;
using Yukar.Tool.Controls;
using Yukar.Tool.Popup;
using Util = Yukar.Tool.Util;

namespace EffectEditorPlugin
{
    public partial class EffectEditPanel : EditPanel
    {
        /// <summary>
        /// Deletes the frame in column copyInfo.tmpColumn after the user confirms. When inIsCut is
        /// set, the frame is copied first. If it is the only frame, doClear is used. Otherwise the
        /// frame is removed and the later frames move earlier by the gap that followed it. Example:
        /// timings 0, 10, 25 with index 1 deleted gives diff 25 - 10 = 15, so the frames become 0,
        /// 10.
        /// </summary>
        private void doDelete(bool inIsCut)
        {
            // A column of -1, or one past the last frame, does nothing.
            if ((copyInfo.tmpColumn < 0) || (this.rom.timeline.Count <= copyInfo.tmpColumn))
            {
                return;
            }
            Yukar.Common.Resource.NSprite.Frame frm = this.rom.timeline[copyInfo.tmpColumn];
            // Cancel returns before anything is copied or changed.
            if (MessageBox.Show(this, String.Format(Properties.Resources.str_DeleteCatalogItem, Properties.Resources.str_Frame + frm.timing.ToString()), Properties.Resources.str_Caution, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
            {
                return;
            }
            if (inIsCut)
            {
                // The copy is taken while the frame is still at tmpColumn, before RemoveAt.
                doCopy();
            }
            int diff = 0;
            // With one frame left, doClear handles it and diff stays 0, so no timings shift.
            if (this.rom.timeline.Count == 1)
            {
                doClear();
            }
            else
            {
                // The gap must be read before RemoveAt, because the removal shifts the indices.
                // Deleting the last frame gives 0, so nothing moves.
                diff = ((copyInfo.tmpColumn + 1) < this.rom.timeline.Count) ? (this.rom.timeline[copyInfo.tmpColumn + 1].timing - this.rom.timeline[copyInfo.tmpColumn].timing) : 0;
                this.rom.timeline.RemoveAt(copyInfo.tmpColumn);
                //セルの個数が1へらされる。
                this.dataGridView_timeline.Rows[ROW_FRAME].Cells[this.dataGridView_timeline.ColumnCount - 2].ReadOnly = true;
            }
            if (0 < diff)
            {
                // After the removal, index tmpColumn holds the frame that used to follow the
                // deleted one. Every frame from there to the end is moved back by diff, and i
                // stays below Count.
                for (int i = copyInfo.tmpColumn; i < this.rom.timeline.Count; i++)
                {
                    this.rom.getFrame(i, true).timing -= diff;
                }
            }
            // The order matters: write to the rom, reload the grid from it, then redraw the
            // preview with the new timeline.
            reflectToRom();
            reflectFromRom();
            reflectToPreview(true);
        }

        /// <summary>
        /// Removes the layer under the right-clicked row from every frame. Node indices above it
        /// drop by one so the indices stay contiguous. Its layer settings are then removed and
        /// nodeNum decremented.
        /// </summary>
        private void doDeleteLayer()
        {
            // Grid rows run bottom-up: the row just below ROW_NODE_START is the highest
            // node index. Example: nodeNum 4 and tmpRow = Layerstart + 1 gives node index 2.
            int nodeIndex = rom.nodeNum - (copyInfo.tmpRow - ROW_NODE_START) - 1;
            // A row outside the node rows gives an index out of range, and nothing happens.
            if (nodeIndex < 0 || rom.nodeNum <= nodeIndex)
            {
                return;
            }
            if (!ConfirmDelete(nodeIndex)) return;
            // Only the row count has to drop by one. The last grid row is removed, so the "Layer
            // N" labels, which are numbered by position, stay in sequence.
            this.dataGridView_timeline.Rows.RemoveAt(this.dataGridView_timeline.RowCount - 1);
            foreach (Yukar.Common.Resource.NSprite.Frame fr in rom.timeline)
            {
                // Node indices are held as byte, hence the cast.
                fr.removeNode((byte)nodeIndex);
                foreach (Yukar.Common.Resource.NSprite.NodeDef n in fr.nodes)
                {
                    // Nodes above the deleted one move down. Example: deleting 1 out of nodes 0,
                    // 1, 2, 3 turns 2 into 1 and 3 into 2.
                    if (nodeIndex < n.index)
                    {
                        n.index--;
                    }
                }
            }
            // The layers list can be shorter than nodeNum, so an entry is removed only if one
            // exists for this index.
            if (nodeIndex < this.rom.layers.Count)
            {
                this.rom.layers.RemoveAt(nodeIndex);
            }
            rom.nodeNum--;
            reflectToRom();
            requestReflectFromRom();
            reflectToPreview(true);
        }

        /// <summary>
        /// Moves the nodes selected in the preview by diffX and diffY in the frame of the current
        /// timeline column. It then makes the first selected node the current cell and shows it in
        /// the property grid. A zero offset acts as a click: it selects the node without changing
        /// the rom.
        /// </summary>
        private void doDrag(int diffX, int diffY)
        {
            List<NodeState> states = this.effectPreviewControl.SelectedNodes;
            // Nothing happens unless a timeline cell is selected, because fi comes from that
            // selection.
            if (0 < this.dataGridView_timeline.SelectedCells.Count)
            {

                // Only real movement creates frames, edits positions and reloads the views.
                bool needUpdate = diffX != 0 || diffY != 0;
                getCurrentFrame(out int fi, out int ci);

                NSprite.NodeDef outNode = null;

                foreach (NodeState state in states)
                {
                    bool newFrame = false;
                    // A drag on the column just past the last frame adds a new frame before its
                    // node is taken. A column further out is ignored.
                    if (needUpdate && fi == this.rom.timeline.Count)
                    {
                        this.rom.getFrame(fi, true);
                        newFrame = true;
                    }
                    else if (fi >= this.rom.timeline.Count)
                    {
                        return;
                    }
                    NSprite.NodeDef node = this.rom.timeline[fi].getNode(state.index, true);
                    if (needUpdate)
                    {
                        // A node with no position in this frame starts from where the preview
                        // currently draws it. Example: state.x 40 and diffX 5 give a pos.x of 45,
                        // with linear interpolation.
                        if (node.pos == null)
                        {
                            node.pos = new NSprite.PosDef()
                            {
                                x = state.x,
                                y = state.y,
                                interpolate = NSprite.InterpolateType.Linear
                            };
                        }
                        node.pos.x += diffX;
                        node.pos.y += diffY;
                        // When a frame was just added, its whole column is selected so the grid
                        // points at the new frame.
                        if (newFrame)
                        {
                            this.dataGridView_timeline.ClearSelection();
                            this.dataGridView_timeline.Columns[fi].Selected = true;
                            foreach (DataGridViewRow row in this.dataGridView_timeline.Rows)
                            {
                                row.Cells[fi].Selected = true;
                            }
                        }
                    }
                    // The first node in the preview's selection list is the one shown in the grid
                    // and property panel.
                    if (outNode == null)
                    {
                        outNode = node;
                    }
                }

                if (outNode != null)
                {
                    // The preview, the time label and the trackbar jump to the edited frame's
                    // timing.
                    if (needUpdate)
                    {
                        reflectToRom();
                        reflectFromRom();
                        int timing = this.rom.timeline[fi].timing;
                        this.effectPreviewControl.setCurrentFrame(timing, this.rom);
                        updatePlayTimeLabel(timing);
                        updatePlayTimeTrackBar(timing);
                    }
                    // Node rows are the last grid rows, in reverse order. Example: 10 rows and
                    // node index 0 give row 9.
                    var targetCell = this.dataGridView_timeline.Rows[this.dataGridView_timeline.Rows.Count - outNode.index - 1].Cells[fi];
                    if (this.dataGridView_timeline.CurrentCell != targetCell)
                    {
                        // linkLayerMarkerEnabled is off while the current cell is moved from code,
                        // so the grid's own handlers do not act on the change.
                        this.linkLayerMarkerEnabled = false;
                        this.dataGridView_timeline.CurrentCell = targetCell;
                        this.linkLayerMarkerEnabled = true;
                    }
                    // When the cell is off screen, it is scrolled to become the first row and
                    // column shown.
                    if (!targetCell.Displayed)
                    {
                        if ((this.dataGridView_timeline.FirstDisplayedScrollingRowIndex != targetCell.RowIndex) || (this.dataGridView_timeline.FirstDisplayedScrollingColumnIndex != targetCell.ColumnIndex))
                        {
                            this.dataGridView_timeline.FirstDisplayedScrollingRowIndex = targetCell.RowIndex;
                            this.dataGridView_timeline.FirstDisplayedScrollingColumnIndex = targetCell.ColumnIndex;
                        }
                    }
                    // Storing the row and column here makes later property grid edits go to this
                    // node in frame fi.
                    SetProperties(PropType.PROP_NODE, outNode);
                    this.currentRowIndex = ROW_NODE_START + rom.nodeNum - outNode.index - 1;
                    this.currentColIndex = fi;
                }
            }
        }

        private void effectPreviewControl_Resize(object sender, EventArgs e)
        {
            this.effectPreviewControl.Refresh(); this.effectPreviewControl.Refresh();
        }

        /// <summary>
        /// Toggles playback. The rename handler runs first, so a pending layer rename is finished
        /// before playback starts or stops.
        /// </summary>
        private void sbToolStripButton_play_Click(object sender, EventArgs e)
        {
            this.sbTextBox_rename_Leave(null, null);

            // The button shows the state that follows the toggle, which is the opposite of
            // isPlaying before it.
            updatePlayButton(!effectPreviewControl.isPlaying);
            if (this.effectPreviewControl.isPlaying)
            {
                effectPreviewControl.stop();
                // After stopping, the timeline selection is synced to where playback halted.
                syncTimelineCell();
            }
            else
            {
                // The start is set to the trackbar position only for the play call and is returned
                // to 0 afterwards. The end is -1 in both calls.
                effectPreviewControl.setPlayRange(this.sbTrackBar_playTime.Value, -1);
                effectPreviewControl.play(this.rom, this.sbToolStripButton_loop.Checked);
                effectPreviewControl.setPlayRange(0, -1);
            }
        }

        /// <summary>
        /// The right button lowers the scale by 0.1 and any other button raises it by 0.1. Example:
        /// 1.0 right-clicked becomes 0.9. The result is clamped to the control's Minimum and
        /// Maximum, because NumericUpDown throws for a Value outside that range. Setting Value
        /// raises ValueChanged, which passes the scale on to the preview.
        /// </summary>
        private void sbToolStripButton_scale_MouseDown(object sender, MouseEventArgs e)
        {
            float diff = ((e.Button == MouseButtons.Right) ? -0.1f : 0.1f);
            float newValue = (float)toolStripNumericUpDown_Scale.Value + diff;
            float minValue = (float)toolStripNumericUpDown_Scale.Minimum;
            float maxValue = (float)toolStripNumericUpDown_Scale.Maximum;
            newValue = Math.Max(newValue, minValue);
            newValue = Math.Min(newValue, maxValue);
            this.toolStripNumericUpDown_Scale.Value = (decimal)newValue;
        }

        private void toolStripNumericUpDown_Scale_ValueChanged(object sender, EventArgs e)
        {
            effectPreviewControl.setScale((float)toolStripNumericUpDown_Scale.Value);
            this.effectPreviewControl.Refresh();
        }

        private void sbToolStripButton_target_Click(object sender, EventArgs e)
        {
            effectPreviewControl.setTargetEnabled(this.sbToolStripButton_target.Checked);
        }

        private void sbToolStripButton_loop_Click(object sender, EventArgs e)
        {
            effectPreviewControl.doLoop = this.sbToolStripButton_loop.Checked;
        }

        /// <summary>
        /// Gives each property grid combo cell its data source, chosen by its property key. The
        /// four tween type keys share one table. Any other key gets no data source.
        /// </summary>
        private void dataGridView_Properties_InitializeComboBox(object sender, SBDataGridViewInitializeComboBoxEventArgs e)
        {
            DataTable dataTable = null;

            switch (e.Value)
            {
            case "ColorDefType":
            case "PosDefType":
            case "ScaleDefType":
            case "RotateDefType":
                dataTable = this.dataTablePosScaleColorChange;
                break;
            case "CellDefType":
                dataTable = dataTableCellType;
                break;
            case "SE":
                dataTable = this.datatableSE;
                break;

            }
            if (dataTable != null)
            {
                e.ComboBoxCell.DataSource = dataTable;
                e.ComboBoxCell.DisplayMember = DataTableDisplayMember; // "Name";
                e.ComboBoxCell.ValueMember = DataTableValueMember;// "Id";
            }
        }

        /// <summary>
        /// Opens the sound picker for a grid cell. A cell value that is not a Guid is treated as
        /// Guid.Empty. The preview unloads its images before the picker opens and gets the rom back
        /// afterwards, whatever the outcome.
        /// </summary>
        private void showSoundPopup(DataGridView view, int rowIndex, int columnIndex)
        {
            var guidObject = view.Rows[rowIndex].Cells[columnIndex].Value;
            Guid selected = (guidObject is Guid) ? (Guid)guidObject : Guid.Empty;
            effectPreviewControl.unloadImages();
            if (SelectResourceDialog.OpenSoundPicker(this, SoundSelecter.ListType.ResourceLibraryAndSystemSe, ref selected))
            {
                // The chosen sound is added to the SE table before it goes into the cell, because
                // a combo cell's value must be in its data source to be shown.
                Util.AddDataTable(EffectTool.selfDef.catalog, this.datatableSE, selected);
                view.Rows[rowIndex].Cells[columnIndex].Value = selected;
            }
            effectPreviewControl.setRom(rom);
            this.effectPreviewControl.Refresh();
        }

        /// <summary>
        /// Replaces in-cell editing for some property rows with dialogs: tween types, cell texture
        /// and sound effect. e.Cancel is set so the grid's own editor never opens. Rows are matched
        /// by the row index that GetCellIndex finds for each property name, and nothing is
        /// intercepted while loading.
        /// </summary>
        private void dataGridView_Properties_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            SBDataGridView view= sender as SBDataGridView;
            if (null != view)
            {
                if (!loading)
                {
                    int rowIndex = 0;
                    int columnIndex = 0;

                    if (((view.GetCellIndex("ColorDefType", ref rowIndex, ref columnIndex) && (rowIndex == e.RowIndex)) || (view.GetCellIndex("PosDefType", ref rowIndex, ref columnIndex) && (rowIndex == e.RowIndex)) || (view.GetCellIndex("ScaleDefType", ref rowIndex, ref columnIndex) && (rowIndex == e.RowIndex)) || (view.GetCellIndex("RotateDefType", ref rowIndex, ref columnIndex) && (rowIndex == e.RowIndex))))
                    {
                        using (TweenSelector dlg = new TweenSelector())
                        {
                            // The tween type cell must hold a boxed int, or this cast throws.
                            dlg.result = (int)(view.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                            dlg.StartPosition = FormStartPosition.Manual;

                            Rectangle cellRect = view.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                            // The dialog opens just below the edited cell, in screen coordinates.
                            dlg.Location = view.PointToScreen(new Point(cellRect.X, cellRect.Bottom));

                            if (dlg.ShowDialog() == DialogResult.OK)
                            {
                                view.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = dlg.result;
                                // The panel is marked modified only when the tween is confirmed
                                // with OK.
                                setToModified();
                            }
                        }
                        e.Cancel = true;
                    }
                    else if (view.GetCellIndex("CellDefType", ref rowIndex, ref columnIndex) && (rowIndex == e.RowIndex))
                    {
                        // The preview unloads its images while the texture dialog is open and is
                        // given the rom again once the dialog closes.
                        effectPreviewControl.unloadImages();
                        using (SelectResourceDialog dlog = new SelectResourceDialog())
                        {
                            dlog.setSelected((Guid)view.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                            dlog.setSelectedImage();
                            dlog.setType(typeof(Yukar.Common.Resource.Texture), true, false, true, false, false, false);
                            if (dlog.ShowDialog() == DialogResult.OK)
                            {
                                RomItem selected = dlog.selectRom;
                                if (selected != null)
                                {
                                    Util.AddDataTable(EffectTool.selfDef.catalog, this.dataTableCellType, selected.guId);
                                }
                                // An OK with nothing selected stores Guid.Empty in the cell.
                                view.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = (selected == null) ? Guid.Empty : selected.guId;
                                setToModified();
                            }
                        }
                        effectPreviewControl.setRom(rom);
                        this.effectPreviewControl.Refresh();
                        e.Cancel = true;
                    }
                    // This is a separate if, not part of the chain above. The SE row is checked
                    // after the other tests.
                    if (view.GetCellIndex("SE", ref rowIndex, ref columnIndex) && (rowIndex == e.RowIndex))
                    {
                        showSoundPopup(view, e.RowIndex, e.ColumnIndex);
                        setToModified();
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Commits each change at once, so CellValueChanged runs during the edit rather than when
        /// the cell loses focus.
        /// </summary>
        private void dataGridView_Properties_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            SBDataGridView view = sender as SBDataGridView;
            if (!loading)
            {
                if (view != null)
                {
                    view.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    setToModified();
                }
            }
        }

        /// <summary>
        /// Applies a property grid edit to the rom. Rows about the cell image first refresh the
        /// picker. currentNode is then written into the frame of currentColIndex, according to
        /// propType, and the timeline and preview are updated. Type rows also update which
        /// properties can be edited.
        /// </summary>
        private void dataGridView_Properties_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            SBDataGridView view = sender as SBDataGridView;
            if (!loading)
            {
                if (view != null)
                {
                    int rowIndex = 0;
                    int columnIndex = 0;
                    if (view.GetCellIndex("CellDefType", ref rowIndex, ref columnIndex) && (rowIndex == e.RowIndex))
                    {
                        UpdateCellImage();
                        pictureBox_image.Invalidate();
                    }
                    if (view.GetCellIndex("CellX", ref rowIndex, ref columnIndex) && (rowIndex == e.RowIndex))
                    {
                        pictureBox_image.Invalidate();
                    }
                    if (view.GetCellIndex("CellY", ref rowIndex, ref columnIndex) && (rowIndex == e.RowIndex))
                    {
                        pictureBox_image.Invalidate();
                    }

                    // The frame of the current column is fetched with true as the second argument
                    // before any of the cases write to it.
                    Yukar.Common.Resource.NSprite.Frame frame = this.rom.getFrame(this.currentColIndex, true);
                    switch (this.propType)
                    {
                    case PropType.PROP_FLASH:
                        // The row decides whether the screen flash or the target flash is edited.
                        // A color creates or updates the flash, and no color clears it. An absent
                        // flash with no color stays absent.
                        var targetFlash = (this.currentRowIndex == ROW_SCREEN_FLASH) ? frame.screenFlash : frame.targetFlash;
                        if (targetFlash == null)
                        {
                            if (this.currentNode.color != null)
                            {
                                targetFlash = new Yukar.Common.Resource.NSprite.FlashDef();
                                targetFlash.color = this.currentNode.color;
                            }
                        }
                        else
                        {
                            if (this.currentNode.color != null)
                            {
                                targetFlash.color = this.currentNode.color;
                            }
                            else
                            {
                                targetFlash = null;
                            }
                        }
                        if (this.currentRowIndex == ROW_SCREEN_FLASH)
                        {
                            frame.screenFlash = targetFlash;
                        }
                        else
                        {
                            frame.targetFlash = targetFlash;
                        }
                        break;
                    case PropType.PROP_SE:
                        frame.se = this.currentNode.SE;
                        break;
                    case PropType.PROP_NODE:
                        // Node index from the current row, bottom-up as elsewhere. Example:
                        // nodeNum 3 and currentRowIndex ROW_NODE_START give node 2.
                        byte nodeIndex = (byte)(this.rom.nodeNum - (this.currentRowIndex - ROW_NODE_START) - 1);
                        // An empty node is removed instead of being stored, so frames do not keep
                        // nodes with nothing set.
                        if (currentNode.isEmpty())
                        {
                            frame.removeNode(nodeIndex);
                        }
                        else
                        {
                            frame.setNode(currentNode);
                        }
                        break;
                    }

                    UpdateTimelineView();
                    // True is passed unless the change comes from a drag on a value.
                    reflectToPreview(!view.IsDragChangeValue);

                    // Changing a type can change which other properties apply, so editable states
                    // are recomputed.
                    if (
                        (view.GetCellIndex("ColorDefType", ref rowIndex, ref columnIndex) && (rowIndex == e.RowIndex)) ||
                        (view.GetCellIndex("PosDefType", ref rowIndex, ref columnIndex) && (rowIndex == e.RowIndex)) ||
                        (view.GetCellIndex("ScaleDefType", ref rowIndex, ref columnIndex) && (rowIndex == e.RowIndex)) ||
                        (view.GetCellIndex("RotateDefType", ref rowIndex, ref columnIndex) && (rowIndex == e.RowIndex)) ||
                        (view.GetCellIndex("CellDefType", ref rowIndex, ref columnIndex) && (rowIndex == e.RowIndex))
                        )
                    {
                        UpdateEditableState();
                    }

                    setToModified();
                }
            }
        }

        /// <summary>
        /// Draws the current texture fitted to the picture box over a tiled background. On
        /// rectangle textures it adds red slice lines and a darkened, outlined cell at srcX and
        /// srcY. Drawing happens in image pixels through a single scale transform.
        /// </summary>
        private void pictureBox_image_Paint(object sender, PaintEventArgs e)
        {
            if
            (
                (currentImage == null) ||
                (currentTexture == null) ||
                (currentNode == null) ||
                (currentNode.cell == null)
            )
            {
                return;
            }

            // Get values.
            PictureBox box = this.pictureBox_image;
            Image image = currentImage;

            // Calc display scale and display offset.
            float scale = Math.Min((pictureBox_image.Height - 1) / (float)image.Height, (pictureBox_image.Width - 1) / (float)image.Width);
            Yukar.Common.Resource.Texture texture = currentTexture;
            int u = currentNode.cell.srcX;
            int v = currentNode.cell.srcY;

            Graphics g = e.Graphics;

            // Using display scale for all of draw.
            g.ScaleTransform(scale, scale);

            // Draw backround.
            TextureBrush tBrush = new TextureBrush(Properties.Resources.transparent_tile);
            // Under the scale transform, VisibleClipBounds is in image units, so the tiles cover
            // the whole box.
            g.FillRectangle(tBrush, g.VisibleClipBounds);
            tBrush.Dispose();

            if (image == null)
            {
                return;
            }

            // Calc display offset. (Using display offset for each of object, for example picture or overlay)
            int offsetX = (int)((box.Width - image.Width * scale) / 2 / scale);
            int offsetY = (int)((box.Height - image.Height * scale) / 2 / scale);

            // Draw texture.
            g.DrawImage(image, offsetX, offsetY, image.Width, image.Height);

            // Draw lines of cut of texture.
            Pen pen = new Pen(Color.Red, 1);

            // ... Get hslice, vslice... a little but complicated. why?
            int hSlice = texture.hsliceParam;
            int vSlice = texture.vsliceParam;

            if (texture.shape == Yukar.Common.Resource.Texture.Shape.Rectangle)
            {
                // Draw cut lines using hSlice and vSlice.

                Rectangle rect = new Rectangle();
                if (texture.slice == Yukar.Common.Resource.Texture.Slice.GRID)
                {
                    if (0 < hSlice)
                    {
                        // For GRID, hSlice counts cells. The loop runs to x == hSlice to draw both
                        // outer borders, which makes hSlice + 1 lines, and positions use integer
                        // division.
                        for (int x = 0; x <= hSlice; x++)
                        {
                            g.DrawLine(pen, offsetX + x * image.Width / hSlice, offsetY, offsetX + x * image.Width / hSlice, offsetY + image.Height);
                        }
                    }
                    if (0 < vSlice)
                    {
                        for (int y = 0; y <= vSlice; y++)
                        {
                            g.DrawLine(pen, offsetX, offsetY + y * image.Height / vSlice, offsetX + image.Width, offsetY + y * image.Height / vSlice);
                        }
                    }
                    // The selected GRID cell spans one slice. With no slices, it spans the whole
                    // image.
                    rect.X = offsetX + ((0 < hSlice) ? (u * image.Width / hSlice) : 0);
                    rect.Y = offsetY + ((0 < vSlice) ? (v * image.Height / vSlice) : 0);
                    rect.Width = (0 < hSlice) ? image.Width / hSlice : image.Width;
                    rect.Height = (0 < vSlice) ? image.Height / vSlice : image.Height;
                }
                else if (texture.slice == Yukar.Common.Resource.Texture.Slice.FIXED)
                {
                    // FIXED steps by hSlice and vSlice in pixels, so a zero value here would loop
                    // without end.
                    for (int x = 0; x <= image.Width; x += hSlice)
                    {
                        g.DrawLine(pen, offsetX + x, offsetY, offsetX + x, offsetY + image.Height);
                    }
                    for (int y = 0; y <= image.Height; y += vSlice)
                    {
                        g.DrawLine(pen, offsetX, offsetY + y, offsetX + image.Width, offsetY + y);
                    }
                    // For FIXED, the cell is hSlice by vSlice pixels, placed at u and v times that
                    // size.
                    rect.X = offsetX + (hSlice * u);
                    rect.Y = offsetY + (vSlice * v);
                    rect.Width = hSlice;
                    rect.Height = vSlice;
                }

                // Fill current cell's background.
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(63, 0, 0, 0)))
                {
                    g.FillRectangle(brush, rect);
                }
                // Draw current cell's frame.
                g.DrawRectangle(pen, rect.Left + 2, rect.Top + 2, rect.Width - 3, rect.Height - 3);
            }
            pen.Dispose();
        }

        /// <summary>
        /// Turns a click on the picture box into cell coordinates, using the same scale and offset
        /// as the paint handler. It clamps them into the texture's cell range and writes them to
        /// the CellX and CellY rows. Each write raises CellValueChanged, which stores the cell in
        /// the node.
        /// </summary>
        private void pictureBox_image_MouseClick(object sender, MouseEventArgs e)
        {
            if (currentTexture == null)
            {
                return;
            }

            // Get values. (To save typing...)
            PropertyGridPanel view = this.dataGridView_Properties;
            PictureBox box = this.pictureBox_image;
            Image image = this.currentImage;

            // Calc display scale and display offset.
            float scale = Math.Min((pictureBox_image.Height - 1) / (float)image.Height, (pictureBox_image.Width - 1) / (float)image.Width);
            Yukar.Common.Resource.Texture texture = currentTexture;
            int u = currentNode.cell.srcX;
            int v = currentNode.cell.srcY;

            int offsetX = (int)((box.Width - image.Width * scale) / 2 / scale);
            int offsetY = (int)((box.Height - image.Height * scale) / 2 / scale);

            // Calc intra picture point.
            int x = (int)(e.X / scale) - offsetX;
            int y = (int)(e.Y / scale) - offsetY;

            // ... Get hslice, vslice... a little but complicated. why?
            int hSlice = texture.hsliceParam;
            int vSlice = texture.vsliceParam;

            if (texture.shape == Yukar.Common.Resource.Texture.Shape.Rectangle)
            {
                // Calc cell number for each of u, v.
                if (texture.slice == Yukar.Common.Resource.Texture.Slice.GRID)
                {
                    // GRID maps the pixel position to a cell index. Example: x 150 on a width of
                    // 300 with hSlice 4 gives cell 2.
                    x = x * hSlice / image.Width;
                    y = y * vSlice / image.Height;
                }
                else if (texture.slice == Yukar.Common.Resource.Texture.Slice.FIXED)
                {
                    x /= hSlice;
                    y /= vSlice;
                }
                else if (texture.slice == Yukar.Common.Resource.Texture.Slice.Distribute)
                {
                    // Distribute textures always select cell 0, 0.
                    x = 0;
                    y = 0;
                }

                // Arrange value if it's out of range. FIXED gives cell sizes, so its cell counts
                // come from the image size.
                bool bySize = texture.slice == Yukar.Common.Resource.Texture.Slice.FIXED;
                // Example for FIXED: an image 256 wide with hSlice 32 has 8 columns, so x 300
                // gives 9 and is clamped to 7.
                int cellsX = bySize ? image.Width / hSlice : texture.hsliceParam;
                int cellsY = bySize ? image.Height / vSlice : texture.vsliceParam;
                // Clicks in the margin around the image give negative values, which become cell 0.
                if (x < 0)
                {
                    x = 0;
                }
                else if (cellsX <= x)
                {
                    x = cellsX - 1;
                }

                if (y < 0)
                {
                    y = 0;
                }
                else if (cellsY <= y)
                {
                    y = cellsY - 1;
                }

                // Update view's value.
                int rowIndex = 0;
                int columnIndex = 0;

                if (view.GetCellIndex("CellX", ref rowIndex, ref columnIndex))
                {
                    view.Rows[rowIndex].Cells[columnIndex].Value = x;
                }
                if (view.GetCellIndex("CellY", ref rowIndex, ref columnIndex))
                {
                    view.Rows[rowIndex].Cells[columnIndex].Value = y;
                }

                // Refresh.
                pictureBox_image.Refresh();
            }
        }

        /// <summary>
        /// Inserts an empty layer at the right-clicked row's node index. Nodes at that index or
        /// above move up one. A grid row is appended, and the layer is made a mask when the mask
        /// menu item sent the click.
        /// </summary>
        private void ToolStripMenuItem_insertLayer_Click(object sender, EventArgs e)
        {
            int nodeIndex = rom.nodeNum - (copyInfo.tmpRow - ROW_NODE_START) - 1;
            if (nodeIndex < 0 || this.rom.nodeNum <= nodeIndex)
            {
                return;
            }
            // Layer settings are inserted only where the list already reaches this index.
            if (nodeIndex < this.rom.layers.Count)
            {
                this.rom.layers.Insert(nodeIndex, new NSprite.LayerSettings());
            }
            // nodeNum goes up before the label is made, so the new row reads as the new count.
            // Example: 3 layers give "Layer 4".
            this.rom.nodeNum++;
            this.dataGridView_timeline.Rows.Add();
            this.dataGridView_timeline.Rows[this.dataGridView_timeline.RowCount - 1].HeaderCell.Value = Properties.Resources.str_Layer + " " + this.rom.nodeNum.ToString();
            if (sender == this.ToolStripMenuItem_insertMaskLayer)
            {
                this.rom.getLayerInfo(nodeIndex).type = NSprite.LayerSettings.LayerType.MASK;
            }
            foreach (Yukar.Common.Resource.NSprite.Frame fr in rom.timeline)
            {
                foreach (Yukar.Common.Resource.NSprite.NodeDef n in fr.nodes)
                {
                    // The <= frees nodeIndex for the new layer. Example: inserting at 1 over nodes
                    // 0, 1, 2 turns 1 into 2 and 2 into 3.
                    if (nodeIndex <= n.index)
                    {
                        n.index++;
                    }
                }
            }

            // After fitting the header text, the width grows by one eye icon and half a lock icon
            // to leave room for PaintIcons.
            this.dataGridView_timeline.AutoResizeRowHeadersWidth(DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders);
            this.dataGridView_timeline.RowHeadersWidth += Properties.Resources._24_eyeopen.Width + Properties.Resources._24_unlock.Width / 2;
            // Rows run bottom-up. The shifted layer keeps row tmpRow and the new layer sits at
            // tmpRow + 1, so the selection and tmpRow move to the new layer.
            this.dataGridView_timeline.Rows[copyInfo.tmpRow].Selected = false;
            this.dataGridView_timeline.Rows[copyInfo.tmpRow + 1].Selected = true;
            copyInfo.tmpRow++;
            reflectToRom();
            requestReflectFromRom();
            reflectToPreview(true);
        }

        /// <summary>
        /// Draws a layer header's state icons from its right edge leftward: visibility, then lock,
        /// then mask when the layer has a mask available.
        /// </summary>
        private void PaintIcons(Graphics g, Rectangle rect, int idx)
        {
            Bitmap bmp = null;
            switch (effectPreviewControl.getLayerVisibleStatus(idx))
            {
            case NSprite.LayerSettings.LayerState.VISIBLE_VALID:
                bmp = Properties.Resources._24_eyeopen;
                break;
            case NSprite.LayerSettings.LayerState.NEED_NULL_IMAGE:
                bmp = Properties.Resources._24_eyehalfopen;
                break;
            case NSprite.LayerSettings.LayerState.VISIBLE_NONE:
                bmp = Properties.Resources._24_eyeclose;
                break;
            }
            int Y = rect.Top;
            int X = rect.Right;

            if (null != bmp)
            {
                X -= bmp.Width;
                g.DrawImage(bmp, X, Y, bmp.Width, bmp.Height);
                // The first step moves X onto the eye icon's position and the second moves it left
                // to where the lock icon goes.
                X -= bmp.Width;
            }

            switch (effectPreviewControl.getLayerLockStatus(idx))
            {
            case NSprite.LayerSettings.LayerState.LOCK_NONE:
                bmp = Properties.Resources._24_unlock;
                break;
            case NSprite.LayerSettings.LayerState.LOCK_ON:
                bmp = Properties.Resources._24_lock;
                break;
            }
            if (null != bmp)
            {
                g.DrawImage(bmp, X, Y, bmp.Width, bmp.Height);
                X -= bmp.Width;
            }
            // A layer whose MASK_IN_VALID flag is set gets the disabled mask icon.
            if (rom.GetMaskAvailable(idx))
            {
                if (rom.getLayerInfo(idx).state.HasFlag(NSprite.LayerSettings.LayerState.MASK_IN_VALID))
                {
                    bmp = Properties.Resources.mask_disabled;
                }
                else
                {
                    bmp = Properties.Resources._24_mask;
                }
                g.DrawImage(bmp, X, Y, bmp.Width, bmp.Height);
            }
        }

        /// <summary>
        /// Paints the header of each node row. Mask layers get a header filled with their mask's
        /// color and the label redrawn in white. Layers masked by a valid mask get a 4-pixel stripe
        /// of that color. The icons are drawn last, over the header.
        /// </summary>
        private void dataGridView_timeline_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            DataGridView dgv = sender as DataGridView;
            if (dgv.RowHeadersVisible)
            {
                if (e.RowIndex >= ROW_NODE_START)
                {

                    Rectangle rect = new Rectangle(e.RowBounds.Left, e.RowBounds.Top, dgv.RowHeadersWidth, e.RowBounds.Height);
                    Graphics g = e.Graphics;
                    int idx = rom.nodeNum - (e.RowIndex - ROW_NODE_START) - 1;
                    var info = rom.getLayerInfo(idx);
                    if (info.type == NSprite.LayerSettings.LayerType.MASK)
                    {
                        // Mask colors repeat by modulo. Example: with 5 colors, mask number 7 uses
                        // colors[2].
                        using (SolidBrush brush = new SolidBrush(colors[rom.GetMaskNumber(idx) % colors.Length]))
                        {
                            g.FillRectangle(brush, rect);
                        }
                        g.DrawString(dgv.Rows[e.RowIndex].HeaderCell.Value as string, this.Font, Brushes.White, 16, 2 + rect.Y);
                    }
                    else if(rom.GetMaskAvailable(idx) && !info.state.HasFlag(NSprite.LayerSettings.LayerState.MASK_IN_VALID))
                    {
                        Rectangle rr = rect;
                        rr.Width = 4;
                        using (SolidBrush brush = new SolidBrush(colors[rom.GetMaskNumber(idx) % colors.Length]))
                        {
                            g.FillRectangle(brush, rr);
                        }
                    }
                    PaintIcons(g, rect, idx);
                }
            }
        }

    }
}
