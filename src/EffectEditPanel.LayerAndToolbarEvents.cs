/*
 * Handles the effect editor panel's timeline and toolbar events: the eye, lock and mask toggles
 * and rename in the layer row headers, preview image and marker buttons, layer moves, cut and
 * paste, frame insert and delete, the play-time track bar, read-only mode and whole-effect
 * shifting. Rows from ROW_NODE_START list layers with the highest node index at the top, so every
 * handler converts a row to a node index with nodeNum minus the row offset minus one. Context-menu
 * handlers act on the cell remembered in copyInfo.tmpRow and tmpColumn. Edits to rom are followed
 * by reflectToRom, then reflectFromRom or requestReflectFromRom, then reflectToPreview so that the
 * grid and preview match the data.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SBControl.Util;
using EffectEditorPlugin.Properties;

using Yukar.Common.Resource;
using Yukar.Engine;
using Yukar.Common;
using Yukar.Tool.Popup;
using System.Runtime.InteropServices;
using Yukar.Tool.Controls;
using Yukar.Common.Rom;

namespace EffectEditorPlugin {
    public partial class EffectEditPanel : Yukar.Tool.EditPanel{
        #region イベント

        /// <summary>
        /// Splits the row header into zones measured from its right edge: the eye icon width at the
        /// far right toggles visibility, the lock icon width to its left toggles locking, and the
        /// mask icon width after that toggles masking. For example, with a 200-pixel header and
        /// 24-pixel icons, x above 176 is visibility, 153 to 176 is lock, and 129 to 152 is mask.
        /// Only left clicks on layer rows are handled.
        /// </summary>
        private void dataGridView_timeline_RowHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e) {
            if (e.Button != MouseButtons.Left) {
                return;
            }
            if (e.RowIndex < ROW_NODE_START){
                return;
            }
            // With nodeNum 3, row ROW_NODE_START maps to node 2 and row ROW_NODE_START + 2 maps to
            // node 0.
            int _nodeIndex = rom.nodeNum - (e.RowIndex - ROW_NODE_START) - 1;

            if (e.X > dataGridView_timeline.RowHeadersWidth - Resources._24_eyeopen.Width) {
                NSprite.LayerSettings.LayerState _newState = 0;
                NSprite.LayerSettings.LayerState _nowStatus
                    = effectPreviewControl.getLayerVisibleStatus(_nodeIndex);

                // Cycles the state: VISIBLE_VALID becomes NEED_NULL_IMAGE for image layers and
                // VISIBLE_NONE for others, NEED_NULL_IMAGE becomes VISIBLE_NONE, and VISIBLE_NONE
                // becomes VISIBLE_VALID. Any other state leaves _newState at 0, and that value is
                // written back.
                switch (_nowStatus) {
                    case NSprite.LayerSettings.LayerState.VISIBLE_VALID:
                        if (rom.getLayerInfo(_nodeIndex).type
                            == NSprite.LayerSettings.LayerType.IMAGE) {
                            _newState = NSprite.LayerSettings.LayerState.NEED_NULL_IMAGE;
                        }
                        else {
                            _newState = NSprite.LayerSettings.LayerState.VISIBLE_NONE;
                        }
                        break;
                    case NSprite.LayerSettings.LayerState.NEED_NULL_IMAGE:
                        _newState = NSprite.LayerSettings.LayerState.VISIBLE_NONE;
                        break;
                    case NSprite.LayerSettings.LayerState.VISIBLE_NONE:
                        _newState = NSprite.LayerSettings.LayerState.VISIBLE_VALID;
                        break;
                    default:
                        break;
                }
                effectPreviewControl.
                    setLayerVisibleStatus(_nodeIndex, _newState);

                // Redraws the header cell so that the new icon appears, then repaints the preview
                // with the changed layer state.
                dataGridView_timeline.InvalidateCell(e.ColumnIndex, e.RowIndex);
                effectPreviewControl.Refresh();
            }else if(e.X > dataGridView_timeline.RowHeadersWidth - Resources._24_eyeopen.Width - Resources._24_lock.Width) {
                NSprite.LayerSettings.LayerState _newState = 0;
                NSprite.LayerSettings.LayerState _nowStatus
                    = effectPreviewControl.getLayerLockStatus(_nodeIndex);
                
                // Switches between LOCK_NONE and LOCK_ON. Any other state writes 0.
                switch (_nowStatus) {
                    case NSprite.LayerSettings.LayerState.LOCK_NONE:
                        _newState = NSprite.LayerSettings.LayerState.LOCK_ON;
                        break;
                    case NSprite.LayerSettings.LayerState.LOCK_ON:
                        _newState = NSprite.LayerSettings.LayerState.LOCK_NONE;
                        break;
                    default:
                        break;
                }
                effectPreviewControl.
                    setLayerLockStatus(_nodeIndex, _newState);

                dataGridView_timeline.InvalidateCell(e.ColumnIndex, e.RowIndex);
                effectPreviewControl.Refresh();
            }
            else if (rom.GetMaskAvailable(_nodeIndex) && e.X > dataGridView_timeline.RowHeadersWidth - Resources._24_eyeopen.Width - Resources._24_lock.Width - Resources.ad_mask.Width) {
                // Toggles MASK_IN_VALID directly in the layer's state flags. When the flag is set
                // it is cleared and MASK_NONE is OR'ed in. When it is clear it is set. The other
                // flag bits are kept.
                NSprite.LayerSettings.LayerState _newState = NSprite.LayerSettings.LayerState.MASK_IN_VALID;
                var _nodeSettings = rom.getLayerInfo(_nodeIndex);
                if (_nodeSettings.state.HasFlag(NSprite.LayerSettings.LayerState.MASK_IN_VALID)) {
                    _newState = NSprite.LayerSettings.LayerState.MASK_NONE;
                }
                _nodeSettings.state = _nodeSettings.state & ~NSprite.LayerSettings.LayerState.MASK_IN_VALID;
                _nodeSettings.state = _nodeSettings.state | _newState;

                dataGridView_timeline.InvalidateCell(e.ColumnIndex, e.RowIndex);
                effectPreviewControl.Refresh();
            }
        }

        /// <summary>
        /// Double-clicking a layer row header to the left of all three icon zones opens the inline
        /// rename box over that row.
        /// </summary>
        private void dataGridView_timeline_RowHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e) {
            if (e.Button != MouseButtons.Left) {
                return;
            }
            if (e.RowIndex < ROW_NODE_START) {
                return;
            }
            int _nodeIndex = rom.nodeNum - (e.RowIndex - ROW_NODE_START) - 1;

            // The third condition implies the other two. The mask width is subtracted even when
            // the layer has no mask available.
            if (e.X <= dataGridView_timeline.RowHeadersWidth - Resources._24_eyeopen.Width &&
                e.X <= dataGridView_timeline.RowHeadersWidth - Resources._24_eyeopen.Width - Resources._24_lock.Width &&
                e.X <= dataGridView_timeline.RowHeadersWidth - Resources._24_eyeopen.Width - Resources._24_lock.Width - Resources.ad_mask.Width
            ) {
                Rectangle rect = dataGridView_timeline.GetRowDisplayRectangle(e.RowIndex, false);
                // The grid's own location is added because the text box is placed in the grid's
                // parent coordinates. The vertical offset centres the box in the row.
                sbTextBox_rename.Location = new Point(dataGridView_timeline.Location.X + rect.X + 2,
                    dataGridView_timeline.Location.Y + rect.Y + (rect.Height - sbTextBox_rename.Height) / 2);
                sbTextBox_rename.Width = dataGridView_timeline.RowHeadersWidth - 4;
                sbTextBox_rename.Visible = true;
                sbTextBox_rename.Text = getLayerNameOrDefault(_nodeIndex);
                sbTextBox_rename.Focus();
                // The node index is stored in Tag so that sbTextBox_rename_Leave knows which layer
                // to rename.
                sbTextBox_rename.Tag = _nodeIndex;
            }
        }

        private void sbTextBox_rename_Leave(object sender, EventArgs e) {
            // Only a rename in progress is applied. Leave also runs when none is pending, for
            // example on scroll or delete, or after Escape has hidden the box, and then it stops
            // here.
            if (!sbTextBox_rename.Visible) { return; }
            sbTextBox_rename.Visible = false;
            // Empty text means the rename was cancelled by clearing the text.
            if (sbTextBox_rename.Text == "") { return; }
            // Tag holds the boxed node index that was set when the double-click opened the box.
            int _changeIndex = (int)sbTextBox_rename.Tag;

            rom.setLayerName(_changeIndex, sbTextBox_rename.Text);

            // This reverses the row-to-node mapping. With nodeNum 3, node 0 maps to row
            // ROW_NODE_START + 2.
            var _row = rom.nodeNum - _changeIndex + ROW_NODE_START - 1;

            dataGridView_timeline.Rows[_row].HeaderCell.Value = sbTextBox_rename.Text;
            // The header is auto-sized to the longest name, then widened by the eye width plus
            // half the unlock icon width so that the icons do not cover the text.
            dataGridView_timeline.AutoResizeRowHeadersWidth(DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders);
            dataGridView_timeline.RowHeadersWidth += Resources._24_eyeopen.Width + Resources._24_unlock.Width / 2;
            // Records an undo entry and marks the document modified only after a rename has
            // actually been written to rom.
            pushUndo(true);
            setToModified();
        }

        /// <summary>
        /// Return applies the rename at once through the Leave handler. Escape empties and hides
        /// the box, so any later Leave stops at its visibility check and discards the text.
        /// </summary>
        private void sbTextBox_rename_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Return) {
                sbTextBox_rename_Leave(null, null);
                setToModified();
            } else if (e.KeyCode == Keys.Escape) {
                if (!sbTextBox_rename.Visible) { return; }
                sbTextBox_rename.Text = "";
                sbTextBox_rename.Visible = false;
            }
        }

        /// <summary>
        /// ツールバーボタン:スクリーンマーカー表示切り替え押下時
        /// </summary>
        /// <param name="sender">対象オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void sbToolStripButton_screenMarker_Click(object sender, EventArgs e) {
            // Passes the button's toggled Checked state straight to the preview.
            effectPreviewControl.setScreenMarkerEnabled(sbToolStripButton_screenMarker.Checked, false);
        }

        /// <summary>
        /// ツールバーボタン表示切り替え押下時
        /// </summary>
        /// <param name="sender">対象オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void toolStripButton_image_Click(object sender, EventArgs e) {
            // One handler serves both the target-image and background-image buttons. _isTarget
            // picks which preview image and which default label are used.
            var button = sender as ToolStripButton;
            // Preview images are released before the dialog opens. On OK, setTexture reloads the
            // chosen image. In every case the preview then gets rom again and repaints.
            effectPreviewControl.unloadImages();
            using (var form = new Yukar.Tool.Popup.SelectResourceDialog()) {
                var _isTarget = button == toolStripButton_targetImage;
                // Preselects the texture stored in the button's Tag, or Guid.Empty when the Tag
                // holds no Texture.
                form.setSelected(button.Tag is Texture?(button.Tag as Texture).guId:Guid.Empty);
                form.setSelectedImage();
                form.setType(typeof(Texture), true, false, true, false, false, false);
                form.setEmptyName(_isTarget ? Resources.str_EffectEditor_DefaultTarget : Resources.str_EffectEditor_DefaultBackground);
                if (form.ShowDialog(this) == DialogResult.OK) {
                    // データ不整合が激しいので確実にDataTableと同期を取る
                    if (form.selectRom != null) {
                        // The chosen resource's GUID is added to the cell-type data table before
                        // it is applied.
                        Yukar.Tool.Util.AddDataTable(EffectTool.selfDef.catalog, dataTableCellType, form.selectRom.guId);
                    }
                    // A selection that is not a Texture arrives here as null and is treated as no
                    // image.
                    setTexture(button,form.selectRom as Texture, _isTarget);
                }
            }
            effectPreviewControl.setRom(rom);
            effectPreviewControl.Refresh();
        }
        

        private void sbToolStripButton_background_Click(object sender, EventArgs e) {
            effectPreviewControl.setBackgroundEnabled(sbToolStripButton_background.Checked);
        }

        private void setTexture(ToolStripButton inToolStripButton, Texture inTexture, bool inIsTarget) {
            // A texture whose guId is Guid.Empty counts as no image. Null and empty both show the
            // default target or background label and clear the image path.
            var _resultTexture = ((inTexture != null) && (inTexture.guId == Guid.Empty)) ? null : inTexture;

            if (_resultTexture == null) {
                inToolStripButton.Text = (inIsTarget) ? Resources.str_EffectEditor_DefaultTarget : Resources.str_EffectEditor_DefaultBackground;
            } else {
                inToolStripButton.Text = _resultTexture.Name;
            }
            // Tag keeps the texture so that the next dialog can preselect it.
            inToolStripButton.Tag = _resultTexture;
            string _path = (_resultTexture != null) ? _resultTexture.path : null;
            if (inIsTarget) {
                effectPreviewControl.targetImagePath = _path;
                effectPreviewControl.loadTargetImage();
            } else {
                effectPreviewControl.backgroundImagePath = _path;
                effectPreviewControl.loadBackgroundImage();
            }
            effectPreviewControl.Refresh();
        }

        /// <summary>
        /// コンボボックス(対象反転)変更時
        /// </summary>
        /// <param name="sender">対象オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void toolStripComboBox_targetPosition_SelectedIndexChanged(object sender, EventArgs e) {
            // The combo box item order must match the NSprite.OrigPos enum order, because the
            // index is cast directly.
            rom.origPos = (NSprite.OrigPos)(toolStripComboBox_targetPosition.SelectedIndex);
            effectPreviewControl.origPos = rom.origPos;
            effectPreviewControl.Refresh();
        }

        /// <summary>
        /// 削除メニュー押下時
        /// </summary>
        /// <param name="sender">対象オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void toolStripMenuItem_delete_Click(object sender, EventArgs e) {
            // Any open rename is committed first. Then the remembered cell decides the action: a
            // negative column means a layer row header, so the layer is deleted. A negative row
            // means a frame column header, so the frame is deleted. Otherwise only the cell's
            // contents are cleared.
            sbTextBox_rename_Leave(null, null);
            if (copyInfo.tmpColumn < 0) {
                doDeleteLayer();
                return;
            }

            if (copyInfo.tmpRow < 0) {
                doDelete(false);
                updatePlayTimeTrackBar(-1);
                return;
            }
            doClear();

            // After clearing, the property grid is reloaded from the current node so that it does
            // not show the cleared values. The frame is clamped to the last timeline entry. For
            // example, frame 7 with 5 entries becomes 4. An empty timeline gives -1 and the method
            // returns before reflecting.
            if (propType == PropType.PROP_NODE) {
                int _frame, _lastFrame;
                getCurrentFrame(out _frame, out _lastFrame);
                if (_frame >= rom.timeline.Count) {
                    _frame = rom.timeline.Count - 1;
                    _lastFrame = _frame;
                }
                if (_frame < 0) {
                    return;
                }

                NSprite.NodeDef _node = rom.timeline[_frame].getNode(currentNode.index, true);
                if (_node != null) {	// 操作対象のノードより前フレームでは定義されている場合は表示をあわせる
                    SetProperties(propType, _node);
                }
            }
            reflectToRom();
            reflectFromRom();
            reflectToPreview(true);
        }

        /// <summary>
        /// Moves the remembered layer one index up, which is one row up on screen. Only indexes 0
        /// to nodeNum - 2 qualify, because the top layer cannot rise.
        /// </summary>
        private void toolStripMenuItem_upLayer_Click(object sender, EventArgs e) {
            var _tmpnodeIndex = rom.nodeNum - (copyInfo.tmpRow - ROW_NODE_START) - 1;
            if (_tmpnodeIndex < 0 || _tmpnodeIndex >= rom.nodeNum - 1) { return; }

            foreach (var f in rom.timeline) {
                List<NSprite.NodeDef> moves = new List<NSprite.NodeDef>();
                // Walks backwards so that RemoveAt does not shift entries still to be visited. The
                // moved node takes old index + 1 and the neighbour above takes the old index, so
                // the two layers trade places in every frame.
                for (int i_ = f.nodes.Count - 1; i_ >= 0; --i_) {
                    var f_ = f.nodes[i_];
                    if (f_.index == _tmpnodeIndex) {
                        f_.index += 1;
                        moves.Add(f_);
                        f.nodes.RemoveAt(i_);
                    } else if (f_.index == _tmpnodeIndex + 1) {
                        f_.index -= 1;
                    }
                }

                // The moved node is reinserted before the first node whose index is above the old
                // index, or at the end when none is. This keeps each frame's node list in
                // ascending index order.
                int _insertIndex = f.nodes.Count;
                for (int i_ = 0; i_ < f.nodes.Count; i_++) {
                    if (f.nodes[i_].index > _tmpnodeIndex) {
                        _insertIndex = i_;
                        break;
                    }
                }
                // For example, a frame with indexes [0,1,2] moving layer 1 becomes [0,1] after the
                // loop, with the old 2 relabelled 1. No index is above 1, so the moved node is
                // appended with index 2.
                foreach (var f_ in moves) {
                    f.nodes.Insert(_insertIndex, f_);
                }
            }
            // Layer settings are swapped as well, so that name, type and visibility travel with
            // the layer. No swap is done when both slots return the same object.
            var _before = rom.getLayerInfo(_tmpnodeIndex);
            var _after = rom.getLayerInfo(_tmpnodeIndex + 1);
            if (_before != _after) {
                rom.setLayerInfo(_tmpnodeIndex + 1, _before);
                rom.setLayerInfo(_tmpnodeIndex,     _after);
            }

            // The selection follows the layer up one row, and tmpRow is updated so that repeated
            // presses keep moving the same layer.
            dataGridView_timeline.Rows[copyInfo.tmpRow].Selected = false;
            dataGridView_timeline.Rows[copyInfo.tmpRow - 1].Selected = true;
            copyInfo.tmpRow -= 1;

            reflectToRom();
            requestReflectFromRom();
            reflectToPreview(true);
        }

        /// <summary>
        /// Mirrors the up move. Layer indexes 1 to nodeNum - 1 can drop by one, and the neighbour
        /// below takes the old index.
        /// </summary>
        private void toolStripMenuItem_downLayer_Click(object sender, EventArgs e) {
            var _tmpnodeIndex = rom.nodeNum - (copyInfo.tmpRow - ROW_NODE_START) - 1;
            if (_tmpnodeIndex < 1 || _tmpnodeIndex >= rom.nodeNum) { return; }

            foreach (var f in rom.timeline) {
                List<NSprite.NodeDef> moves = new List<NSprite.NodeDef>();
                for (int i_ = f.nodes.Count - 1; i_ >= 0; --i_) {
                    var f_ = f.nodes[i_];
                    if (f_.index == _tmpnodeIndex) {
                        f_.index -= 1;
                        moves.Add(f_);
                        f.nodes.RemoveAt(i_);
                    } else if (f_.index == _tmpnodeIndex - 1) {
                        f_.index += 1;
                    }
                }
                // The moved node goes just after the last node whose index is below the old index.
                int _insertIndex = 0;
                // For example, [0,1,2] moving layer 1 leaves [1,2] after the loop, where the old 0
                // is now 1. No remaining index is below 1, so the insert position stays 0 and the
                // moved node becomes the first entry with index 0.
                for (int i_ = f.nodes.Count - 1; i_ >= 0; i_--) {
                    if (f.nodes[i_].index < _tmpnodeIndex) {
                        _insertIndex = i_ + 1;
                        break;
                    }
                }
                // When the insert position is at or past the end, including an empty list, the
                // node is appended instead.
                var _last = f.nodes.Count <= _insertIndex;
                foreach (var f_ in moves) {
                    if (_last) {
                        f.nodes.Add(f_);
                    }
                    else {
                        f.nodes.Insert(_insertIndex, f_);
                    }
                }
            }
            var _before = rom.getLayerInfo(_tmpnodeIndex);
            var _after = rom.getLayerInfo(_tmpnodeIndex - 1);
            if (_before != _after) {
                rom.setLayerInfo(_tmpnodeIndex - 1, _before);
                rom.setLayerInfo(_tmpnodeIndex, _after);
            }

            dataGridView_timeline.Rows[copyInfo.tmpRow].Selected = false;
            dataGridView_timeline.Rows[copyInfo.tmpRow + 1].Selected = true;
            copyInfo.tmpRow += 1;

            reflectToRom();
            requestReflectFromRom();
            reflectToPreview(true);
        }

        private void doInsertFrame(bool inIsPaste) {

            // Needs a remembered frame column. The check adds the column number to the last
            // frame's timing and refuses the insert if the sum exceeds 35999.
            if (copyInfo.tmpColumn < 0 || rom.getFrame(rom.timeline.Count - 1, true).timing + copyInfo.tmpColumn > 35999) { return; }

            // Paste-insert works only when the clipboard holds keyframes.
            if (inIsPaste && copyInfo.copyFlag != CopyFlag.KEYFRAME) { return; }

            // Every frame from the selected column onwards gets its timing increased by one. The
            // selected frame's old timing is then passed to setTiming with index timeline.Count.
            // For example, timings 0,5,10 at column 1 become 0,6,11, and timing 5 goes in at index
            // 3.
            var timing = rom.getFrame(copyInfo.tmpColumn, true).timing;
            for (var i = copyInfo.tmpColumn; i < rom.timeline.Count; ++i) {
                rom.getFrame(i, true).timing++;
            }
            rom.setTiming(rom.timeline.Count, timing, true);

            // The new rightmost duration cell must accept edits like the other frame cells.
            dataGridView_timeline.Rows[ROW_FRAME].Cells[dataGridView_timeline.ColumnCount - 1].ReadOnly = false;

            if (inIsPaste) {
                doPaste(true);
            } else {
                reflectToRom();
                requestReflectFromRom();
                reflectToPreview(true);

                // Simulates a click on the current cell so that the property grid shows the frame
                // now at that position.
                dataGridView_timeline_CellContentClick(dataGridView_timeline, new DataGridViewCellEventArgs
                    (dataGridView_timeline.CurrentCell.ColumnIndex, dataGridView_timeline.CurrentCell.RowIndex));

                sbToolStripButton_copy.Enabled = true;
                sbToolStripButton_delete.Enabled = true;
            }
            // -1 is passed for the track bar update after both the paste and the plain insert
            // paths.
            updatePlayTimeTrackBar(-1);
        }

        /// <summary>
        /// メニューボタン押下時
        /// </summary>
        /// <param name="sender">対象オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void toolStripMenuItem_insertFrame_Click(object sender, EventArgs e) {
            doInsertFrame(false);
        }

        private void sbTrackBar_playTime_ValueChanged(object sender, EventArgs e) {

            // The timer batches track bar moves. A tick applies only the latest value, so a fast
            // drag produces one preview update per tick rather than one per change.
            if (!timer1.Enabled) {
                timer1.Start();
            }
        }

        private void timer1_Tick(object sender, EventArgs e) {
            // Reads the value once so that the preview frame and the label agree. The grid cell
            // follows it only while playback is stopped, and the timer stops after a single
            // update.
            var _tickCheckValue = sbTrackBar_playTime.Value;
            effectPreviewControl.setCurrentFrame(_tickCheckValue, rom);
            updatePlayTimeLabel(_tickCheckValue);
            if (!effectPreviewControl.isPlaying) {
                syncTimelineCell();
            }
            timer1.Stop();
        }

        private void sbToolStripButton_layerMarker_Click(object sender, EventArgs e) {
            effectPreviewControl.setLayerMarkerEnabled(sbToolStripButton_layerMarker.Checked);
        }

        private void ToolStripMenuItem_cutFrame_Click(object sender, EventArgs e) {
            doDelete(true);
        }

        private void ToolStripMenuItem_pasteInsertFrame_Click(object sender, EventArgs e) {
            doInsertFrame(true);
        }

        private void sbToolStripButton_stop_Click(object sender, EventArgs e) {
            // Stops playback if it is running, then rewinds both the editor state and the preview
            // to frame 0.
            if (effectPreviewControl.isPlaying) {
                effectPreviewControl.stop();
            }

            onFrameChanged(0);
            effectPreviewControl.setCurrentFrame(0, rom);
        }

        private void toolStripMenuItem_cutLayer_Click(object sender, EventArgs e) {
            // The layer is copied before it is deleted, so the copy buffer holds its data.
            doCopy();
            doDeleteLayer();
        }

        private void toolStripMenuItem_pasteLayer_Click(object sender, EventArgs e) {
            // The target layer index comes from the remembered row, in the same way as the row
            // header handlers.
            byte _nodeIndex = (byte)(rom.nodeNum - (copyInfo.tmpRow - ROW_NODE_START) - 1);
            if (_nodeIndex < 0 || _nodeIndex >= rom.nodeNum) { return; }

            using (MemoryStream ms = new MemoryStream(copyInfo.buf)) {
                using (BinaryReader br = new BinaryReader(ms)) {
                    // Four leading Int32 values in the copy buffer are skipped. After that, each
                    // record is a Boolean flag, and when it is true an Int32 timing, the node data
                    // and a graphics GUID follow.
                    br.ReadInt32();
                    br.ReadInt32();
                    br.ReadInt32();
                    br.ReadInt32();
                    while (ms.Position != ms.Length) {
                        var _hasNode = br.ReadBoolean();
                        if (_hasNode) {
                            var _timing = br.ReadInt32();
                            // A negative timing ends the read early. Otherwise the record is
                            // loaded into the node at the frame with that timing and relabelled
                            // with the target layer index, so it lands on the pasted-into layer
                            // rather than the copied one.
                            if (_timing < 0) { break; }
                            NSprite.NodeDef _current = rom.getFrameByTiming(_timing, true).getNode(_nodeIndex, true);
                            _current.load(br);
                            _current.SetGraphicsGuid(rom, Yukar.Common.Util.readGuid(br));
                            _current.index = _nodeIndex;
                        }
                    }
                }
            }
            // A copied mask layer makes the target layer a mask.
            if (copyInfo.copyFlag == CopyFlag.MASK) { rom.getLayerInfo(_nodeIndex).type = NSprite.LayerSettings.LayerType.MASK; }

            reflectToRom();
            requestReflectFromRom();
            reflectToPreview(true);
        }

        private void toolStripMenuItem_pasteInsertLayer_Click(object sender, EventArgs e) {
            // Inserts a layer first, then pastes into the layer that copyInfo.tmpRow points at
            // afterwards.
            ToolStripMenuItem_insertLayer_Click(null, null);
            toolStripMenuItem_pasteLayer_Click(null, null);
        }

        #endregion
        #region メソッド
        /// <summary>
        /// 読み取り専用状態の設定
        /// ToolStripButton_playは操作を受け付けるようにしておく
        /// </summary>
        /// <param name="inIsReadOnly">読み取り専用状態</param>
        public void setReadOnly(bool inIsReadOnly) {
            // Builds the list of controls that stay enabled in read-only mode: both toolbars, the
            // play track bar and the two grids, plus every ancestor of each of them, because a
            // disabled parent would disable its children too.
            List<Control> _defaultEnabledList = new List<Control>();
            _defaultEnabledList.Add(toolStrip1);
            _defaultEnabledList.Add(toolStrip2);
            _defaultEnabledList.Add(sbTrackBar_playTime);
            _defaultEnabledList.Add(dataGridView_timeline);
            _defaultEnabledList.Add(dataGridView_Properties);
            // ToArray iterates over a copy, because adding ancestors to the list while enumerating
            // it would throw InvalidOperationException. The ancestor walk stops at the first
            // ancestor already in the list.
            foreach (Control _option in _defaultEnabledList.ToArray()) {
                for (Control i_ = _option.Parent; i_ != null; i_ = i_.Parent) {
                    if (_defaultEnabledList.Contains(i_)) { break; }
                    _defaultEnabledList.Add(i_);
                }
            }
            foreach (Control _control in ControlUtils.GetAllControlList(this)) {
                // toolStrip1 stays enabled itself. Each of its items is switched except the play,
                // stop and loop buttons.
                if (_control == toolStrip1) {
                    foreach (ToolStripItem _item in toolStrip1.Items) {
                        if (_item == sbToolStripButton_play
                            || _item == sbToolStripButton_stop
                            || _item == sbToolStripButton_loop)
                        {
                            continue;
                        }
                        _item.Enabled = !inIsReadOnly;
                    }
                    continue;
                }
                if (toolStrip2.Contains(_control) || _defaultEnabledList.Contains(_control)) {
                    continue;
                }
                _control.Enabled = !inIsReadOnly;
            }

            // The grids stay enabled for scrolling and selection. Their IsEdit flags are what
            // switch editing off.
            dataGridView_timeline.IsEdit = dataGridView_Properties.IsEdit = !inIsReadOnly;
        }

        #endregion

        private void sbToolStripButton_shift_CheckStateChanged(object sender, EventArgs e) {
            // Shows the shift buttons panel only while the shift toggle is checked.
            this.panel_scroll.Visible = this.sbToolStripButton_shift.Checked;
        }

        private void sbButton_shiftUp_Click(object sender, EventArgs e) {
            // Y increases downwards, so moving up passes the negative unit. The decimal unit value
            // is cast to int.
            ShiftImpl(0, (int)-sbNumericUpDown_unit.Value);
        }

        private void sbButton_shiftLeft_Click(object sender, EventArgs e) {
            ShiftImpl((int)-sbNumericUpDown_unit.Value, 0);
        }

        private void sbButton_shiftDown_Click(object sender, EventArgs e) {
            ShiftImpl(0, (int)sbNumericUpDown_unit.Value);
        }

        private void sbButton_shiftRight_Click(object sender, EventArgs e) {
            ShiftImpl((int)sbNumericUpDown_unit.Value, 0);
        }

        private void ShiftImpl(int x, int y) {
            // Offsets the position of every node in every frame that has a non-empty position. For
            // example, a unit of 5 moves (10,20) left to (5,20).
            foreach(var f in rom.timeline) {
                foreach (var n in f.nodes) {
                    if (n.pos != null && !n.pos.isEmpty) {
                        n.pos.x += x;
                        n.pos.y += y;
                    }
                }
            }
            reflectToRom();
            reflectFromRom();
            reflectToPreview(true);
            // The shown cell's properties are read from the shifted rom again, as after a drag,
            // so the next edit does not write the old position back.
            if (dataGridView_timeline.SelectedCells.Count == 1) {
                var cell = dataGridView_timeline.SelectedCells[0];
                dataGridView_timeline_CellContentClick(null, new DataGridViewCellEventArgs(cell.ColumnIndex, cell.RowIndex));
            }
        }

        private void dataGridView_timeline_Scroll(object sender, ScrollEventArgs e) {
            // The rename box is positioned over a row and does not follow scrolling, so any open
            // rename is committed first.
            sbTextBox_rename_Leave(null, null);
        }

        private void sbTrackBar_playTime_Layout(object sender, LayoutEventArgs e) {
            // Moves the track bar's left edge to the label's right edge plus its right margin, and
            // changes the width by the same amount so that the right edge stays in place. For
            // example, x 80 and width 300 become x 104 and width 276 when the label ends at 100
            // with a margin of 4.
            var _maxLocation = new Point(toolStripLabel_playTime.Bounds.Right
                                         + toolStripLabel_playTime.Margin.Right, //!<トラックバーの操作可能上限
                                         sbTrackBar_playTime.Location.Y);
            sbTrackBar_playTime.Size -= new Size(_maxLocation.X - sbTrackBar_playTime.Location.X, 0); 
            sbTrackBar_playTime.Location = _maxLocation;
        }

        private void dataGridView_timeline_KeyDown(object sender, KeyEventArgs e) {
            // The minus key raises the layer index, which moves the row up. The plus key lowers
            // it, which moves the row down.
            if(e.KeyCode == Keys.OemMinus || e.KeyCode == Keys.Subtract) {
                toolStripMenuItem_upLayer_Click(null, null);
            }else if(e.KeyCode == Keys.Oemplus || e.KeyCode == Keys.Add) {
                toolStripMenuItem_downLayer_Click(null, null);
            }
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を、破棄しない場合は false を指定します。</param>
        protected override void Dispose(bool disposing) {
            // The designer's components container is disposed only on an explicit dispose, not
            // during finalization.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
