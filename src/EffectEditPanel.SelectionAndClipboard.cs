/*
 * Drives the effect editor's timeline grid: layer rows, cell selection, the right-click menu, and
 * a binary clipboard for cells, rows and columns. Grid rows map to layers in reverse, so layer
 * index = nodeNum - (row - ROW_NODE_START) - 1. A selection change runs the property grid, the
 * playhead and updateToolButton. updateToolButton sets the copy, paste and delete toolbar states,
 * and doCopy, doPaste, doCut and the context menu use those states as their gates. doCopy writes
 * the selection into copyInfo.buf as four Int32 header values (width, height, left column, top
 * row), followed by one record per cell in column-then-row order; doPaste reads the same layout
 * back. After an edit, changes go to the rom with reflectToRom, come back with reflectFromRom or
 * requestReflectFromRom, and then reach the preview through reflectToPreview.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using SBControl;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Yukar.Common;
using Yukar.Common.Rom;
using Yukar.Common.Resource;
using static Yukar.Common.Resource.NSprite;
using System.Linq;
using Yukar.Tool;
using Util = Yukar.Common.Util;
using System.Drawing.Imaging;

namespace EffectEditorPlugin
{
    public partial class EffectEditPanel : EditPanel
    {
        /// <summary>
        /// Adds one layer row on a left click and turns the last entry of rom.layers into a mask
        /// layer. The accepted layer count is 1 to 32, so a left click at 32 layers returns before
        /// anything changes.
        /// </summary>
        private void sbToolStripButton_addMask_MouseDown(object sender, MouseEventArgs e)
        {
            // Runs the rename box's leave handler first, so a rename in progress is finished
            // before the row layout changes.
            sbTextBox_rename_Leave(null, null);

            int dir = e.Button == System.Windows.Forms.MouseButtons.Left ? 1 : -1;
            // A left click gives nodeNum + 1 and any other button gives nodeNum - 1. For example,
            // 3 layers and a left click gives newNodeNum 4.
            int newNodeNum = rom.nodeNum + dir;
            if (newNodeNum <= 0 || newNodeNum > 32)
            {
                return;
            }
            // Any other button passes the range check but then returns, so no layer is ever
            // removed here.
            if (e.Button != System.Windows.Forms.MouseButtons.Left)
            {
                return;
            }
            // grid側のレイヤー追加
            dataGridView_timeline.Rows.Add(ROW_NODE_START + newNodeNum - dataGridView_timeline.RowCount);

            // layers側の追加
            while (rom.layers.Count < newNodeNum)
            {
                // rom.layers can already hold more entries than nodeNum. This loop only adds
                // entries until the count reaches newNodeNum, and Last() then refers to the final
                // entry of the list.
                rom.layers.Add(new LayerSettings());
            }
            rom.layers.Last().type = LayerSettings.LayerType.MASK;

            // While loading is set, only the grid rows and the layer list change; nodeNum is left
            // as it is and no refresh runs.
            if (!loading)
            {
                // nodeNum has to be set before the reflect calls and refreshLayerNames, because
                // all of them read it to decide how many layer rows exist.
                rom.nodeNum = newNodeNum;
                reflectToRom();
                requestReflectFromRom();
                reflectToPreview(true);
                refreshLayerNames();
            }
        }

        /// <summary>
        /// レイヤー名などに依存するレイアウトの更新を行う
        /// </summary>
        private void refreshLayerNames()
        {
            // Row ROW_NODE_START + i shows layer nodeNum - i - 1. For example, with nodeNum 3 the
            // rows starting at ROW_NODE_START are labelled with layers 2, 1 and 0.
            for (int i = 0; i < rom.nodeNum; i++)
            {
                // レイヤーを逆順で表示するので反転する
                int revI = rom.nodeNum - i - 1;
                // Nodeの情報を更新する
                dataGridView_timeline.Rows[ROW_NODE_START + i].HeaderCell.Value = getLayerNameOrDefault(revI);
            }

            // 幅調整
            dataGridView_timeline.AutoResizeRowHeadersWidth(DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders);
            // アイコンも表示してるので幅調整
            dataGridView_timeline.RowHeadersWidth += Properties.Resources._24_eyeopen.Width + Properties.Resources._24_unlock.Width / 2;
        }

        /// <summary>
        /// レイヤー名を取得する
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        private string getLayerNameOrDefault(int idx)
        {
            // getLayerInfo can return null. In that case name is null and the default name is
            // used; the layer type check below also treats null info as an ordinary layer.
            var info = rom.getLayerInfo(idx);
            string name = info?.name;
            // 空文字の場合デフォルト名
            if (string.IsNullOrEmpty(name))
            {
                string tmp = Properties.Resources.str_Layer;
                if (info != null && info.type == LayerSettings.LayerType.MASK)
                {
                    tmp = Properties.Resources.str_MaskLayer;
                }
                // Default names are one-based. An unnamed mask layer at index 2 becomes the
                // mask-layer resource string followed by " 3".
                name = tmp + " " + (idx + 1);
            }

            return name;
        }

        /// <summary>
        /// 再生ヘッドが再生中のフレームの取得
        /// </summary>
        private void getCurrentFrame(out int firstIndex, out int lastIndex)
        {
            // firstIndex starts at timeline.Count, which serves as a "nothing found" marker, and
            // lastIndex starts at 0. If no selected cell lies inside the timeline, both keep these
            // values, and SelectionChanged checks for that case.
            firstIndex = rom.timeline.Count;
            lastIndex = 0;
            if (dataGridView_timeline.SelectedCells.Count > 0)
            {
                //セルの適用順が整列化されていないため
                foreach (DataGridViewCell cell in dataGridView_timeline.SelectedCells)
                {
                    // The grid can have columns past the last frame, and selected cells there are
                    // ignored. For example, with 6 frames and selected columns 4, 2 and 7, the
                    // result is first 2 and last 4.
                    if (cell.ColumnIndex >= rom.timeline.Count)
                    {
                        continue;
                    }
                    //最も左端のセルの添字
                    if (cell.ColumnIndex < firstIndex)
                    {
                        firstIndex = cell.ColumnIndex;
                    }

                    //最も右端のセルの添字
                    if (cell.ColumnIndex > lastIndex)
                    {
                        lastIndex = cell.ColumnIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the clicked cell in the property grid. It makes the cell current, works out the
        /// row kind, and passes that row's object in the frame to SetProperties. SelectionChanged
        /// and doPaste also call it directly to refresh the grid.
        /// </summary>
        private void dataGridView_timeline_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Clicks on a header (index -1) and clicks during playback change nothing.
            if (e.ColumnIndex < 0 || e.RowIndex < 0)
            {
                return;
            }
            if (effectPreviewControl.isPlaying)
            {
                return;
            }

            // 念のため、現在のセルを変更
            dataGridView_timeline.CurrentCell = dataGridView_timeline.Rows[e.RowIndex].Cells[e.ColumnIndex];
            dataGridView_timeline.BeginEdit(false);
            Frame frame = rom.getFrame(e.ColumnIndex, true);

            // Stores the cell so that SelectionChanged can later find the node shown here and
            // remove it if it was left empty.
            currentRowIndex = e.RowIndex;
            currentColIndex = e.ColumnIndex;

            if (e.RowIndex == ROW_SCREEN_FLASH || e.RowIndex == ROW_TARGET_FLASH)
            {
                SetProperties(PropType.PROP_FLASH,
                        e.RowIndex == ROW_SCREEN_FLASH ? frame.screenFlash : frame.targetFlash,
                        null
                );
            }
            else if (e.RowIndex == ROW_SE)
            {
                SetProperties(PropType.PROP_SE, frame.se, null);
            }
            else if (e.RowIndex >= ROW_NODE_START
                    && dataGridView_timeline.SelectedCells.Count == 1)
            {
                // Turns the grid row into a layer index. For example, nodeNum 4 and row
                // ROW_NODE_START + 1 give index 2. This branch needs exactly one selected cell; a
                // multi-cell selection falls through to PROP_NONE.
                byte index = (byte)(rom.nodeNum - (e.RowIndex - ROW_NODE_START) - 1);
                NodeDef node = frame.getNode(index, false);
                // An existing node with nothing set is removed first. Then the node passed to
                // SetProperties comes from getNode(index, true), and the result of makeRecentNode
                // goes with it as the third argument.
                if (node != null && node.isEmpty())
                {
                    frame.removeNode(index);
                    node = null;
                }
                NodeDef recentNode = makeRecentNode(index, frame);
                SetProperties(PropType.PROP_NODE,
                        node != null ? node : frame.getNode(index, true),
                        node == null ? recentNode : null);
            }
            else
            {
                SetProperties(PropType.PROP_NONE, null, null);
            }

            // Closes the edit that BeginEdit opened above, so the grid does not stay in edit mode
            // after the property grid changes.
            dataGridView_timeline.EndEdit();
            // これを呼ぶと値が変化していなくてもtimingやpositionが更新される
            dataGridView_timeline.NotifyCurrentCellDirty(false);
        }
        /// <summary>
        /// Ignores negative indices. Each cell of the column is selected one by one as well as the
        /// column itself, and the header colors are then updated to match.
        /// </summary>
        private void selectTimelineColumn(int inIndex)
        {
            if (inIndex < 0)
            {
                return;
            }
            // カラムを選択
            dataGridView_timeline.Columns[inIndex].Selected = true;
            // 選択しなおしたときで、してないカラムが残ったままになるので
            // 個別に選択ON
            for (int i = 0; i < dataGridView_timeline.Rows.Count; i++)
            {
                dataGridView_timeline.Rows[i].Cells[inIndex].Selected = true;
            }

            updateTimelineColumnHeader();
        }
        /// <summary>
        /// Marks each column that holds at least one selected cell. It then sets the fore and back
        /// color of every column header, using the selection colors or the normal colors from
        /// ColumnHeadersDefaultCellStyle. Every header is rewritten on each call.
        /// </summary>
        private void updateTimelineColumnHeader()
        {
            bool[] selectedColumns = new bool[dataGridView_timeline.ColumnCount];
            // 選択されたカラムを探す
            foreach (DataGridViewCell cell in dataGridView_timeline.SelectedCells)
            {
                if (!selectedColumns[cell.ColumnIndex])
                {
                    selectedColumns[cell.ColumnIndex] = true;
                }
            }
            // 選択状態によって、表示色の変更
            // デフォルトのセルスタイルを取得
            DataGridViewCellStyle defCellStyle = dataGridView_timeline.ColumnHeadersDefaultCellStyle;
            for (int i = 0; i < dataGridView_timeline.ColumnCount; ++i)
            {
                dataGridView_timeline.Columns[i].HeaderCell.Style.ForeColor = selectedColumns[i] ? defCellStyle.SelectionForeColor : defCellStyle.ForeColor;
                dataGridView_timeline.Columns[i].HeaderCell.Style.BackColor = selectedColumns[i] ? defCellStyle.SelectionBackColor : defCellStyle.BackColor;
            }
        }


        // クリックしたときの処理
        private void dataGridView_timeline_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A row index of -1 means the column header row. The selection is cleared and the
            // clicked column is selected. A click on the top-left corner, where both indices are
            // -1, only clears the selection.
            if (e.RowIndex < 0)
            {
                // 選択クリアも行頭以外クリックでしてしまうと、
                // 同じイベント内で生成したカラム選択が解除されてしまうため、
                // 行頭外では処理しない
                dataGridView_timeline.ClearSelection();
                if (e.ColumnIndex < 0)
                {
                    return;
                }

                selectTimelineColumn(e.ColumnIndex);
            }
            else if (e.ColumnIndex >= 0 && Control.ModifierKeys != Keys.Shift)
            {
                // カラム名セルクリック時以外にのみ実行
                bool disableMouseDownHit = (e.Button == MouseButtons.Right ||
                        dataGridView_timeline.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly ||
                        !(dataGridView_timeline.Rows[e.RowIndex].Cells[e.ColumnIndex] is SBDataGridViewNumericUpDownCell));

                if (disableMouseDownHit)
                {
                    dataGridView_timeline.ClearSelection();
                    dataGridView_timeline.Rows[e.RowIndex].Cells[e.ColumnIndex].Selected = true;
                }
            }

            // e.RowIndexが-1のとき、直前に行っていた選択状態を上書きしてしまうので、注意
            int column = (e.RowIndex >= 0 && dataGridView_timeline.Rows[e.RowIndex].Selected) ? -1 : e.ColumnIndex;
            int row = e.RowIndex;
            // copyInfo keeps the click target for later steps. tmpRow is -1 for a column header
            // click, and tmpColumn is -1 when the clicked row is fully selected (a whole-row
            // selection). updateToolButton, showContextMenu, doCopy and doPaste all branch on
            // these two values.
            copyInfo.tmpRow = row;
            copyInfo.tmpColumn = column;

            // 選択状態で、Copy/Paste可能かどうかを判定する
            updateToolButton();

            // 右クリックのときのみ有効なのでここに置く
            if (e.Button == MouseButtons.Right)
            {
                // The menu position is the top-left corner of the cell's display rectangle plus
                // the mouse offset that e.X and e.Y give inside the cell.
                Point posInHeader = dataGridView_timeline.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true).Location;
                posInHeader.X += e.X;
                posInHeader.Y += e.Y;

                showContextMenu(dataGridView_timeline, posInHeader, column, row);
            }
        }

        /// <summary>
        /// 編集モード/行列選択
        /// ツールバーの有効化/無効化の機能
        /// </summary>
        private void updateToolButton()
        {
            // Outside timeline edit mode, copy, paste and delete are all disabled.
            if (!dataGridView_timeline.IsEdit)
            {
                sbToolStripButton_copy.Enabled = sbToolStripButton_paste.Enabled =
                    sbToolStripButton_delete.Enabled = false;
            }
            else
            {
                //通常モード
                //カーソル行が放出っ中ではなく、ノードのときのみ
                if (copyInfo.tmpColumn < 0 && copyInfo.tmpRow >= ROW_NODE_START)
                {
                    // A whole layer row is selected. Copy and delete are on, and paste is on only
                    // when the clipboard holds a layer or a mask copy.
                    sbToolStripButton_copy.Enabled = true;
                    sbToolStripButton_paste.Enabled = copyInfo.copyFlag == CopyFlag.LAYER || copyInfo.copyFlag == CopyFlag.MASK;
                    sbToolStripButton_delete.Enabled = true;
                }
                else if (copyInfo.tmpRow < 0)
                {
                    // 列ヘッダー/制御トラックなら下司
                    sbToolStripButton_copy.Enabled = true;
                    // A column header is selected. Paste accepts only a keyframe copy.
                    sbToolStripButton_paste.Enabled = copyInfo.copyFlag == CopyFlag.KEYFRAME;
                    sbToolStripButton_delete.Enabled = true;
                }
                else
                {
                    //一行選択
                    sbToolStripButton_copy.Enabled = false;
                    //列選択中
                    foreach (DataGridViewCell cell in dataGridView_timeline.SelectedCells)
                    {
                        // This is a plain cell selection. Copy turns on as soon as one selected
                        // cell has content, and the loop stops at that cell. For example, an empty
                        // SE cell together with a frame-row cell enables copy, because frame-row
                        // cells always count.
                        Frame frame = rom.getFrame(cell.ColumnIndex, false);

                        switch (cell.RowIndex)
                        {
                            case ROW_FRAME: //制御トラック
                                sbToolStripButton_copy.Enabled = true;
                                break;
                            case ROW_SCREEN_FLASH: //画面フラッシュ
                                sbToolStripButton_copy.Enabled = frame.screenFlash != null;
                                break;
                            case ROW_TARGET_FLASH: //対象フラッシュ
                                sbToolStripButton_copy.Enabled = frame.targetFlash != null;
                                break;
                            case ROW_SE:
                                sbToolStripButton_copy.Enabled = frame.se != Guid.Empty;
                                break;
                            case ROW_TIMING:
                                break;
                            // A layer cell counts as copyable only if its node exists and at least
                            // one of color, pos, scale, rotate or cell is set.
                            default://ノード
                                NodeDef node = frame.getNode(
                                        (byte)(rom.nodeNum - (cell.RowIndex - ROW_NODE_START) - 1), false);
                                sbToolStripButton_copy.Enabled = node != null &&
                                        (node.color != null || node.pos != null ||
                                        node.scale != null || node.rotate != null ||
                                        node.cell != null);
                                break;
                        }
                        if (sbToolStripButton_copy.Enabled)
                        {
                            break;
                        }
                    }
                    // Delete follows copy. In the loop below, paste turns on when the clipboard's
                    // CopyFlag bits overlap the copy type of any selected row. For example, a
                    // clipboard with SE and NODE bits plus a selected SE cell enables paste.
                    sbToolStripButton_delete.Enabled = sbToolStripButton_copy.Enabled;
                    //列選択
                    foreach (DataGridViewCell cell in dataGridView_timeline.SelectedCells)
                    {
                        //フラグとセル行からPasteの判定を行う
                        sbToolStripButton_paste.Enabled =
                                (copyInfo.copyFlag & getCopyTypeFromRowIndex(cell.RowIndex)) != 0;
                        //選択したセルにペーストが可能なら抜ける
                        if (sbToolStripButton_paste.Enabled)
                        {
                            break;
                        }
                    }
                }
            }
            // The header colors are updated after every button update, so they always match the
            // selection that was just checked.
            updateTimelineColumnHeader();
        }
        /// <summary>
        /// Nothing runs while syncing is set. With zero or several selected cells, the property
        /// grid is cleared unless loading is set.
        /// </summary>
        private void dataGridView_timeline_SelectionChanged(object sender, EventArgs e)
        {
            if (syncing)
                return;
            int cellNum = dataGridView_timeline.SelectedCells.Count;
            if (cellNum != 1 && !loading)
            {
                SetProperties(PropType.PROP_NONE, null, null);
            }
            // While any mouse button is down, only the buttons and the layer markers are updated.
            // The playhead move and the property refresh below are skipped.
            if (System.Windows.Forms.Control.MouseButtons != MouseButtons.None)
            {
                // マウスのボタンが押されている場合は選択操作中
                // 選択操作が確定してから動作したいためにButtonが押されているときはreturnする
                updateToolButton();
                linkLayerMarker();
                return;
            }

            // カーソル移動(3フレーム目まで)
            if (cellNum > 0)
            {
                int startPos;  //再生ヘッドが再生中のフレームの左側
                int endPos;    //再生ヘッドが再生中のフレームの右側
                getCurrentFrame(out startPos, out endPos);

                // When no selected column lies inside the timeline, getCurrentFrame returns Count,
                // and the position is clamped to the last frame. With an empty timeline this gives
                // -1, and the next check returns.
                if (startPos >= rom.timeline.Count)
                {
                    startPos = endPos = rom.timeline.Count - 1;
                }
                if (startPos < 0)
                {
                    //フレームが0
                    return;
                }

                // The playhead goes to the timing of the leftmost selected frame. The preview, the
                // time label and the track bar all receive the same value.
                int newTiming = rom.timeline[startPos].timing;
                effectPreviewControl.setCurrentFrame(newTiming, rom);
                linkLayerMarker();

                updatePlayTimeLabel(newTiming);
                updatePlayTimeTrackBar(newTiming);
            }

            // Properties更新
            if (cellNum == 1 && !loading && !selectForContextMenu)
            {
                // Before a new cell is shown, a node from the previous cell that was left empty is
                // removed. The removal uses the column and row that CellContentClick stored, then
                // CellContentClick is replayed for the new cell with event arguments built here.
                if (propType == PropType.PROP_NODE && currentNode != null && currentNode.isEmpty())
                {
                    // 保存しなくていい空状態になってるので
                    // 一時作成したノードを削除しておく
                    Frame oldFrame = rom.getFrame(currentColIndex, true);
                    byte nodeNo = (byte)(rom.nodeNum - (currentRowIndex - ROW_NODE_START) - 1);
                    oldFrame.removeNode(nodeNo);
                }

                // プロパティグリッドの更新
                DataGridViewCell cell = dataGridView_timeline.SelectedCells[0];
                DataGridViewCellEventArgs e2 = new DataGridViewCellEventArgs(cell.ColumnIndex, cell.RowIndex);
                dataGridView_timeline_CellContentClick(sender, e2);    //ここでPropertyグリッドが更新される
            }

            // カーソル移動(4フレーム目以降)
            updateToolButton();
        }
        /// <summary>
        /// linkLayerMarkerEnabled works as a guard against re-entry: it is cleared while
        /// setSelectedNodes runs, so a nested call returns at once. The preview receives each layer
        /// index of the selected layer-row cells only once. For example, with nodeNum 3, rows
        /// ROW_NODE_START and ROW_NODE_START + 2 across two columns give [2, 0].
        /// </summary>
        private void linkLayerMarker()
        {
            if (!linkLayerMarkerEnabled)
            {
                // linkLayerMarkerEnabled中は反応させない
                return;
            }

            linkLayerMarkerEnabled = false;
            {
                List<int> selectIndices = new List<int>(dataGridView_timeline.SelectedCells.Count);
                foreach (DataGridViewCell cell in dataGridView_timeline.SelectedCells)
                {
                    if (cell.RowIndex >= ROW_NODE_START)
                    {
                        int nIdx = rom.nodeNum - (cell.RowIndex - ROW_NODE_START) - 1;
                        if (!selectIndices.Contains(nIdx))
                        {
                            selectIndices.Add(nIdx);
                        }
                    }
                }
                effectPreviewControl.setSelectedNodes(selectIndices);
            }
            linkLayerMarkerEnabled = true;
        }
        /// <summary>
        /// Handles edits to the timing row and the frame row only; edits to any other row change
        /// nothing here.
        /// </summary>
        private void dataGridView_timeline_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // タイミング/ポジション
            if (e.RowIndex == ROW_TIMING || e.RowIndex == ROW_FRAME)
            {
                int val;
                // Input that cannot be parsed falls back to the stored timing of that column. If
                // the column has no frame, val keeps the 0 that TryParse writes on failure.
                if (int.TryParse(dataGridView_timeline.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString(), out val) == false)
                {
                    if (rom.timeline.Count > e.ColumnIndex)
                    {
                        val = rom.timeline[e.ColumnIndex].timing;
                    }
                }

                if (e.RowIndex == ROW_TIMING)
                {
                    // Timing edits in column 0 and frame edits in the last grid column are not
                    // written to the rom, but the full refresh below still runs.
                    if (e.ColumnIndex > 0)
                    {
                        // A rejected value causes reflectFromRom, which writes the stored values
                        // back into the grid. The method then returns without pushing the grid
                        // into the rom.
                        if (!rom.setTiming(e.ColumnIndex, val, false))
                        {
                            // The grid shows the stored timings again.
                            reflectFromRom();
                            return;
                        }
                    }
                }
                else
                {
                    if (e.ColumnIndex < dataGridView_timeline.ColumnCount - 1)
                    {
                        if (!rom.setFrame(e.ColumnIndex, val))
                        {
                            reflectFromRom();
                            return;
                        }
                    }
                }

                // The grid goes into the rom, is rebuilt from it, and then the preview is redrawn.
                reflectToRom();
                reflectFromRom();
                reflectToPreview(true);
            }
        }

        /// <summary>
        /// セルタイプからコピーフラグを取得する
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public CopyFlag getCopyTypeFromRowIndex(int row)
        {
            // The timing row maps to NONE, so it never matches any paste bits. Every row not
            // listed here, which includes all layer rows, maps to NODE.
            switch (row)
            {
                case ROW_TIMING:
                    return CopyFlag.NONE;
                case ROW_FRAME:
                    return CopyFlag.FRAME;
                case ROW_SCREEN_FLASH:
                    return CopyFlag.SCREEN_FLASH;
                case ROW_TARGET_FLASH:
                    return CopyFlag.TARGET_FLASH;
                case ROW_SE:
                    return CopyFlag.SE;
                default:
                    return CopyFlag.NODE;
            }
        }
        /// <summary>
        /// 右クリックメニューの項目を指定のセルタイプに合わせて表示する
        /// </summary>
        /// <param name="parent">親Window</param>
        /// <param name="pos">表示位置指定</param>
        /// <param name="column">列index</param>
        /// <param name="row">行index</param>
        private void showContextMenu(Control parent, Point pos, int column, int row)
        {
            // In normal mode the menu is not shown, so a right click cannot switch into timeline
            // edit mode.
            if (!dataGridView_timeline.IsEdit)
            {
                // 編集中でなければ表示しない
                // 通常モードで右クリックして"タイムライン編集モード"に切り替えられるのを防ぐため
                return;
            }

            //行ヘッダー選択・コラム選択無しならナニもしない
            bool forFrame = column < 0;
            // forFrame means a whole row is selected (column -1), and forLayer means that row is a
            // layer row. forAll means a column header was clicked (row -1). If both forFrame and
            // forAll are set, the corner cell was clicked and no menu appears.
            bool forLayer = forFrame && !(row < ROW_NODE_START);
            bool forAll = row < 0;
            if (forFrame && forAll)
            {
                return;
            }

            // Each group of menu items is shown only for its own target. On a whole-row selection
            // of a row that is not a layer row, all the items listed here stay hidden.
            ToolStripMenuItem_cut.Visible =
            ToolStripMenuItem_copy.Visible =
            ToolStripMenuItem_paste.Visible =
            toolStripMenuItem_delete.Visible = !forAll && !forFrame;
            ToolStripMenuItem_cutFrame.Visible =
            ToolStripMenuItem_copyFrame.Visible =
            ToolStripMenuItem_pasteFrame.Visible =
            ToolStripMenuItem_pasteInsertFrame.Visible =
            ToolStripMenuItem_insertFrame.Visible =
            ToolStripMenuItem_deleteFrame.Visible = forAll;

            toolStripMenuItem_cutLayer.Visible =
                toolStripMenuItem_copyLayer.Visible =
                toolStripMenuItem_pasteLayer.Visible =
                toolStripMenuItem_pasteInsertLayer.Visible =
                ToolStripMenuItem_deleteLayer.Visible =
                ToolStripMenuItem_insertLayer.Visible =
                ToolStripMenuItem_insertMaskLayer.Visible =
                toolStripMenuItem_upLayer.Visible =
                toolStripMenuItem_downLayer.Visible = forLayer;

            if (forLayer)
            {
                //レイヤー項目
                //レイヤー/マスクを上から優先的に下の階層にペーストを行う
                toolStripMenuItem_pasteLayer.Enabled = copyInfo.copyFlag == CopyFlag.LAYER || copyInfo.copyFlag == CopyFlag.MASK;
                //レイヤーはマスク下に挿入不可
                toolStripMenuItem_pasteInsertLayer.Enabled =
                        copyInfo.copyFlag == CopyFlag.LAYER;
                // Moving up is disabled on the top layer row, and moving down is disabled on the
                // last grid row.
                toolStripMenuItem_upLayer.Enabled = row > ROW_NODE_START;
                toolStripMenuItem_downLayer.Enabled = row < (dataGridView_timeline.Rows.Count - 1);
            }
            else if (forAll)
            {
                //キーフレーム項目
                bool pasteEnable = copyInfo.copyFlag == CopyFlag.KEYFRAME;
                // Frame insertion stays enabled while the last frame's timing plus tmpColumn is at
                // most 35999. For example, 35990 + 5 = 35995 is allowed.
                bool insertEnable = rom.getFrame(rom.timeline.Count - 1, true).timing + copyInfo.tmpColumn
                        <= 35999;
                ToolStripMenuItem_pasteFrame.Enabled = pasteEnable;
                ToolStripMenuItem_pasteInsertFrame.Enabled = (pasteEnable && insertEnable);
                ToolStripMenuItem_insertFrame.Enabled = insertEnable;
            }
            else
            {
                //セル項目
                //このメニューを開く前の処理で、セルの選択状態は対象状態に依存し
                //その状態からenabled状態をコピー(優先)
                ToolStripMenuItem_copy.Enabled = sbToolStripButton_copy.Enabled;
                ToolStripMenuItem_paste.Enabled = sbToolStripButton_paste.Enabled;
                toolStripMenuItem_delete.Enabled = sbToolStripButton_delete.Enabled;
                ToolStripMenuItem_cut.Enabled = ToolStripMenuItem_copy.Enabled;
            }

            contextMenuStrip_dataGrid.Show(parent, pos);
        }

        /// <summary>
        /// Empties every selected cell: the flashes become null, the SE becomes Guid.Empty, and the
        /// layer node is removed. Timing-row and frame-row cells are left alone. Columns are used
        /// directly as indices into rom.timeline, so each selected column must be an existing
        /// frame. The caller has to reflect the changes afterwards.
        /// </summary>
        private void doClear()
        {
            foreach (DataGridViewCell cell in dataGridView_timeline.SelectedCells)
            {
                Frame frame = rom.timeline[cell.ColumnIndex];
                switch (cell.RowIndex)
                {
                    case ROW_SCREEN_FLASH: //画面フラッシュ
                        frame.screenFlash = null;
                        break;
                    case ROW_TARGET_FLASH: //対象フラッシュ
                        frame.targetFlash = null;
                        break;
                    case ROW_SE: //SE
                        frame.se = Guid.Empty;
                        break;
                    case ROW_TIMING:
                        break;
                    case ROW_FRAME:
                        break;
                    default: //ノード
                        frame.removeNode((byte)(rom.nodeNum - (cell.RowIndex - ROW_NODE_START) - 1));
                        break;
                }
            }
            // With the cells emptied, copy and delete are turned off until the next
            // updateToolButton.
            sbToolStripButton_copy.Enabled = sbToolStripButton_delete.Enabled = false;
        }

        /// <summary>
        /// 選択セルのコピー
        /// </summary>
        private void doCopy()
        {
            //コピー可能確認(Copy/Deleteの有効/無効は同じ指針)
            if (!sbToolStripButton_copy.Enabled)
            {
                // The copy button's state is the gate for this method, so a selection with nothing
                // to copy writes no buffer.
                return;
            }

            //コピー先の状態(コピー取得始点)
            bool pasteMask = false;

            // The buffer starts with the bounding box as width, height, left and top. Then comes
            // one record per cell, sorted by column and then row: a frame row holds an Int32; each
            // flash holds a bool and, if present, its data; the SE holds 16 Guid bytes; a layer
            // holds a bool and, if present, the frame timing, the node data and a graphics Guid.
            using (MemoryStream stm = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(stm))
            {
                //コピー時の左上作成の基準点を作る
                //現在選択中のセル座標2点を取得する
                int tmpCellAreaMinX = dataGridView_timeline.ColumnCount,
                        tmpCellAreaMaxX = -1,
                        tmpCellAreaMinY = dataGridView_timeline.RowCount,
                        tmpCellAreaMaxY = -1;
                //一時的な保存配列(要素数==選択したセルの数)
                List<DataGridViewCell> sList = new List<DataGridViewCell>(dataGridView_timeline.SelectedCells.Count);
                //選択されたセル全てで基準点調査
                foreach (DataGridViewCell cell in dataGridView_timeline.SelectedCells)
                {
                    //選択セルからコントロールグループセル行は除く
                    if (cell.RowIndex == ROW_TIMING)
                    {
                        // Timing-row cells are left out of both the bounding box and the records.
                        continue;
                    }
                    //コピー範囲の座標を調整、リスト要素番に合わせてソート
                    bool inserted = false;
                    for (int j = 0; j < sList.Count; ++j)
                    {
                        DataGridViewCell curSCell = sList[j];
                        // 要素配列の先頭から見て、対象と位置を「比べて」一時配列(要素数==選択したセルの数)にAdd
                        // 一つ前の選択項目と、
                        // 列は大きいか、===かつ
                        // 行は大きい、
                        // なら
                        if (cell.ColumnIndex < curSCell.ColumnIndex
                                || (cell.ColumnIndex == curSCell.ColumnIndex
                                && cell.RowIndex < curSCell.RowIndex))
                        {
                            // Insertion sort into sList. A cell is placed before the first entry
                            // with a larger column, or with the same column and a larger row.
                            // doPaste reads records in exactly this order.
                            sList.Insert(j, cell);
                            inserted = true;
                            break;
                        }
                    }
                    // 比較対象の要素がなかったら
                    // 要素配列のAdd
                    if (!inserted)
                    {
                        sList.Add(cell);
                    }
                    // 座標の大小をAだめるチェック
                    //左端の調査
                    if (cell.ColumnIndex < tmpCellAreaMinX) //列
                    {
                        tmpCellAreaMinX = cell.ColumnIndex;
                    }
                    //右端の調査
                    if (cell.ColumnIndex > tmpCellAreaMaxX) //列
                    {
                        tmpCellAreaMaxX = cell.ColumnIndex;
                    }
                    //上端の調査
                    if (cell.RowIndex < tmpCellAreaMinY) //行
                    {
                        tmpCellAreaMinY = cell.RowIndex;
                    }
                    //下端の調査
                    if (cell.RowIndex > tmpCellAreaMaxY) //行
                    {
                        tmpCellAreaMaxY = cell.RowIndex;
                    }
                }
                //コピー範囲保存
                bw.Write((tmpCellAreaMaxX - tmpCellAreaMinX) + 1);    //列方向の長さ
                bw.Write((tmpCellAreaMaxY - tmpCellAreaMinY) + 1);    //行方向の高さ
                bw.Write(tmpCellAreaMinX);    //左の座標
                bw.Write(tmpCellAreaMinY);    //上の座標

                //コピータイプ取得
                copyInfo.copyFlag = CopyFlag.NONE;
                foreach (DataGridViewCell cell in sList)
                {
                    //フレーム取得
                    Frame frame = rom.getFrame(cell.ColumnIndex, false);
                    //コピーに行ったセルのノード番を取得
                    byte index = (byte)(rom.nodeNum - (cell.RowIndex - ROW_NODE_START) - 1);
                    switch (cell.RowIndex)
                    {
                        case ROW_FRAME: //制御トラック
                            int val;
                            if (int.TryParse(cell.Value.ToString(), out val) == false)
                            {
                                // A frame cell whose value cannot be parsed is stored as 1.
                                val = 1;
                            }
                            bw.Write(val);
                            copyInfo.copyFlag |= CopyFlag.FRAME;
                            copyInfo.tmpFrame = val;
                            break;
                        case ROW_SCREEN_FLASH: //画面フラッシュ
                            if (frame.screenFlash == null)
                            {
                                bw.Write(false);
                            }
                            else
                            {
                                bw.Write(true);
                                frame.screenFlash.save(bw);
                                copyInfo.copyFlag |= CopyFlag.SCREEN_FLASH;
                            }
                            break;
                        case ROW_TARGET_FLASH: //対象フラッシュ
                            if (frame.targetFlash == null)
                            {
                                bw.Write(false);
                            }
                            else
                            {
                                bw.Write(true);
                                frame.targetFlash.save(bw);
                                copyInfo.copyFlag |= CopyFlag.TARGET_FLASH;
                            }
                            break;
                        case ROW_SE: //SE
                            bw.Write(frame.se.ToByteArray());
                            copyInfo.copyFlag |= CopyFlag.SE;
                            break;
                        case ROW_TIMING:
                            break;
                        default: //ノード
                            // An empty layer cell still writes a false record. This keeps one
                            // record per layer cell, so doPaste's row counting stays aligned.
                            NodeDef node = frame.getNode(index, false);
                            if (node == null)
                            {
                                bw.Write(false);
                            }
                            else
                            {
                                bw.Write(true);
                                bw.Write(frame.timing);
                                node.save(bw);
                                bw.Write(node.GetGraphicsGuid(rom).ToByteArray());
                                copyInfo.copyFlag |= CopyFlag.NODE;
                            }

                            //このコピー中、セルにマスクを選択した項目があれば
                            if (rom.getLayerInfo(index).type == LayerSettings.LayerType.MASK)
                            {
                                //マスクを選択
                                pasteMask = true;
                            }
                            break;
                    }
                }
                // Taken from the stream after all records are written, so copyInfo.buf holds a
                // complete buffer.
                copyInfo.buf = stm.ToArray();
            }

            //コピー時の属性を決める処理
            if (copyInfo.tmpRow < 0)
            {
                //コピー先の行を選択したとき
                copyInfo.copyFlag = CopyFlag.KEYFRAME;
            }
            else if (copyInfo.tmpColumn < 0)
            {
                //行ヘッダー選択
                if (pasteMask)
                {
                    //最優先
                    copyInfo.copyFlag = CopyFlag.MASK;
                }
                else
                {
                    copyInfo.copyFlag = CopyFlag.LAYER;
                }
            }
            //無条件
            sbToolStripButton_paste.Enabled = true;
        }
        /// <summary>
        /// ペースト
        /// </summary>
        /// <param name="inIsPasteKeyFrame">キーフレーム/フレームフラグ</param>
        private void doPaste(bool inIsPasteKeyFrame = false)
        {
            //ペースト可能確認
            if (!inIsPasteKeyFrame && !sbToolStripButton_paste.Enabled)
            {
                // A keyframe paste from the menu skips the button gate; every other paste needs
                // the paste button to be enabled.
                return;
            }

            //現在のセルを保持しておく
            DataGridViewCell orgCurCell = dataGridView_timeline.CurrentCell;
            // The bounding box of the current selection is the paste target. Timing-row cells are
            // left out here too, just as in doCopy.
            using (MemoryStream stm = new MemoryStream(copyInfo.buf))
            using (BinaryReader br = new BinaryReader(stm))
            {
                //コピー先の左上作成の基準点を作る
                //現在選択中のセル座標2点を取得する
                int tmpCellAreaMinX = dataGridView_timeline.ColumnCount,
                        tmpCellAreaMaxX = -1,
                        tmpCellAreaMinY = dataGridView_timeline.RowCount,
                        tmpCellAreaMaxY = -1;
                //選択されたセル全てで調査
                foreach (DataGridViewCell cell in dataGridView_timeline.SelectedCells)
                {
                    if (cell.RowIndex == ROW_TIMING)
                    {
                        continue;
                    }
                    //左端の調査
                    if (cell.ColumnIndex < tmpCellAreaMinX) //列
                    {
                        tmpCellAreaMinX = cell.ColumnIndex;
                    }
                    //右端の調査
                    if (cell.ColumnIndex > tmpCellAreaMaxX) //列
                    {
                        tmpCellAreaMaxX = cell.ColumnIndex;
                    }
                    //上端の調査
                    if (cell.RowIndex < tmpCellAreaMinY) //行
                    {
                        tmpCellAreaMinY = cell.RowIndex;
                    }
                    //下端の調査
                    if (cell.RowIndex > tmpCellAreaMaxY) //行
                    {
                        tmpCellAreaMaxY = cell.RowIndex;
                    }
                }

                //コピー元範囲取得
                int tmpCopyAreaColumnCount = br.ReadInt32();    //列方向の長さ
                int tmpCopyAreaRowCount = br.ReadInt32();    //行方向の高さ
                // The source's left column is read only to move past it; pasting always starts at
                // the target's left column.
                br.ReadInt32();                       //左の座標
                int tmpCopyAreaMinRow = br.ReadInt32();    //上の座標
                // ※読み込みだけ行っているので、コピー範囲内に選択領域があったとしても、
                // 使用する変数にはアサインしない

                //選択範囲が左上のみである場合は指定
                if (tmpCellAreaMinX == tmpCellAreaMaxX
                    && tmpCellAreaMinY == tmpCellAreaMaxY)
                {
                    // A target of a single cell grows to the size of the copy, clamped to the
                    // grid. For example, a 3-column copy pasted at column 10 of 12 columns ends at
                    // column 11.
                    tmpCellAreaMaxX = tmpCellAreaMinX + (tmpCopyAreaColumnCount - 1);
                    if (tmpCellAreaMaxX >= dataGridView_timeline.ColumnCount)
                    {
                        tmpCellAreaMaxX = dataGridView_timeline.ColumnCount - 1;
                    }
                    tmpCellAreaMaxY = tmpCellAreaMinY + (tmpCopyAreaRowCount - 1);
                    if (tmpCellAreaMaxY >= dataGridView_timeline.RowCount)
                    {
                        tmpCellAreaMaxY = dataGridView_timeline.RowCount - 1;
                    }
                }

                // readFlash and recentNode serve only as scratch objects. Records that fall
                // outside the target are still read into them, so the stream stays aligned for the
                // records that follow.
                FlashDef readFlash = new FlashDef();
                NodeDef recentNode = new NodeDef();
                int pasteX = tmpCellAreaMinX; //貼り付け先

                //追加のノードを追加する
                if (copyInfo.tmpRow < 0)
                {
                    //選択行でないとき
                    int margin = tmpCopyAreaMinRow + tmpCopyAreaRowCount - ROW_NODE_START - rom.nodeNum;
                    //コピー元に対してノード数に余裕あるかチェック
                    if (margin > 0)
                    {
                        //NOde数を調整する
                        rom.nodeNum += margin;
                    }
                }

                //pasteLoopに向けて位置だけ保持
                long payloadPos = br.BaseStream.Position;

                // 横方向へ
                bool sameHorizontalSize = (tmpCopyAreaColumnCount == 1);
                // A copy of one row taken from a layer row is replayed down every target row. The
                // stream is rewound to this column's start for each row.
                bool sameVerticalSize = (tmpCopyAreaRowCount == 1) && (tmpCopyAreaMinRow >= ROW_NODE_START);
                // When the copied area is one column wide the loop ignores the column count and
                // runs until pasteX passes the right edge of the target selection, so one copied
                // column is tiled across every selected column.
                for (int col = 0;
                        (col < tmpCopyAreaColumnCount || sameHorizontalSize) && pasteX <= tmpCellAreaMaxX;
                        ++col, ++pasteX)
                {
                    if (sameHorizontalSize)
                    {
                        br.BaseStream.Position = payloadPos;
                    }

                    //該当コマの参照を取得
                    Frame frame = rom.getFrame(pasteX, false);

                    //コピー動作
                    //縦方向へ
                    int pasteY = tmpCellAreaMinY; //貼り付け先
                    // tmpNodeCount counts the layer records read in this column. A layer record is
                    // pasted only while the count is below the target height, so a taller copy is
                    // cut off at the bottom of the target.
                    int tmpNodeCount = 0; //機能させるためだけに存在するコピーのコピー時に、コピー先行数のインクリメントのトリガー
                    long columnPayloadPos = br.BaseStream.Position;
                    for (int row = 0;
                            (row < tmpCopyAreaRowCount) || (sameVerticalSize && pasteY <= tmpCellAreaMaxY); ++row)
                    {
                        if (sameVerticalSize)
                        {
                            br.BaseStream.Position = columnPayloadPos;
                        }
                        // Flash, SE and progress rows are pasted back onto the same row they were
                        // copied from, whatever row is selected; only layer rows follow the
                        // selection through pasteY.
                        int pasteCurRow = tmpCopyAreaMinRow + row;
                        //単一コピーである場合の範囲外貼り付け防止
                        bool notOutOfPasteCell = tmpCellAreaMinY <= pasteCurRow && pasteCurRow <= tmpCellAreaMaxY;
                        //該当コマの移動
                        switch (pasteCurRow)
                        {
                            case ROW_FRAME: //制御トラック
                                int val = br.ReadInt32();
                                // For a frame row, the rom and the grid cell are both set, because
                                // the grid is not rebuilt until the reflect calls at the end.
                                if (notOutOfPasteCell)
                                {
                                    rom.setFrame(pasteX, val);
                                    dataGridView_timeline.Rows[pasteCurRow].Cells[pasteX].Value = val;
                                }
                                break;
                            case ROW_SCREEN_FLASH: //画面フラッシュ
                                if (br.ReadBoolean())
                                {
                                    if (notOutOfPasteCell)
                                    {
                                        frame.screenFlash = new FlashDef();
                                        frame.screenFlash.load(br);
                                    }
                                    else
                                    {
                                        readFlash.load(br);
                                    }
                                }
                                break;
                            case ROW_TARGET_FLASH: //対象フラッシュ
                                if (br.ReadBoolean())
                                {
                                    if (notOutOfPasteCell)
                                    {
                                        frame.targetFlash = new FlashDef();
                                        frame.targetFlash.load(br);
                                    }
                                    else
                                    {
                                        readFlash.load(br);
                                    }
                                }
                                break;
                            case ROW_SE: //SE
                                {
                                    if (notOutOfPasteCell)
                                    {
                                        frame.se = Util.readGuid(br);
                                    }
                                    else
                                    {
                                        Util.readGuid(br);
                                    }
                                }
                                break;
                            case ROW_TIMING:
                                break;
                            default: //ノード
                                //単一コピーの場合
                                notOutOfPasteCell = tmpNodeCount <= tmpCellAreaMaxY - tmpCellAreaMinY;
                                if (br.ReadBoolean())
                                {
                                    // Skips the frame timing stored with the node; the node goes
                                    // to the target column's frame, whatever timing it was copied
                                    // from.
                                    br.ReadInt32();
                                    if (notOutOfPasteCell)
                                    {
                                        // Layer records follow the selection through pasteY, which
                                        // is mapped to a layer index in the same reversed way as
                                        // elsewhere.
                                        byte index = (byte)(rom.nodeNum -
                                                (pasteY - ROW_NODE_START) - 1);
                                        NodeDef node = frame.getNode(index, true);
                                        node.load(br);
                                        node.index = index;
                                        node.SetGraphicsGuid(rom, Util.readGuid(br));
                                        // If the node lands in the cell that was current before
                                        // the paste, currentNode becomes a copy of it, so the
                                        // property grid's idea of the current node matches the
                                        // pasted data.
                                        if (pasteY == orgCurCell.RowIndex && pasteX == orgCurCell.ColumnIndex)
                                        {
                                            //現在選択中になるセルがここ
                                            currentNode = new NodeDef(node);
                                        }
                                    }
                                    else
                                    {
                                        recentNode.load(br);
                                        Util.readGuid(br);
                                    }
                                }
                                ++tmpNodeCount;
                                break;
                        }
                        // pasteY moves down after a record that landed inside the target, and on
                        // every pass in single-row mode. This is what sends the next layer record
                        // to the next row.
                        if (notOutOfPasteCell || sameVerticalSize)
                        {
                            ++pasteY;
                        }
                    }
                }
            }

            // The whole paste is reflected at once. CellContentClick is then replayed on the
            // original current cell, so the property grid shows the pasted content.
            reflectToRom();
            requestReflectFromRom();
            reflectToPreview(true);
            //現在のセルを保持しておいたものを、元に戻す
            //ペーストなどでコマが変わっていてもプロパティグリッドを選択コマに更新
            dataGridView_timeline_CellContentClick(dataGridView_timeline, new DataGridViewCellEventArgs(
                    orgCurCell.ColumnIndex, orgCurCell.RowIndex));
            //コピーとデリートを有効化
            sbToolStripButton_copy.Enabled = sbToolStripButton_delete.Enabled = true;
        }

        /// <summary>
        /// 切り取り(Copy + Delete)
        /// </summary>
        private void doCut()
        {
            //カット可能確認
            if (!sbToolStripButton_copy.Enabled
                 || !sbToolStripButton_delete.Enabled)
            {
                // Cut needs both copy and delete to be enabled. doCopy must run before doClear,
                // because both read the same selection and a clear done first would leave only
                // empty records to copy.
                return;
            }

            //選択部分をコピー
            doCopy();
            //選択部分をクリア
            doClear();
            //タイムライン反映
            reflectToRom();
            // doClear changes only the frames, so the rom, the grid and the preview are refreshed
            // here in the usual order.
            reflectFromRom();
            reflectToPreview(true);
        }
        #region コピー/貼り付けタスク
        private void ToolStripMenuItem_cut_Click(object sender, EventArgs e)
        {
            // Each menu handler ends any rename in progress first, through the rename box's leave
            // handler, and then runs its action.
            sbTextBox_rename_Leave(null, null);
            doCut();
        }
        private void ToolStripMenuItem_copy_Click(object sender, EventArgs e)
        {
            sbTextBox_rename_Leave(null, null);
            doCopy();
        }
        private void ToolStripMenuItem_paste_Click(object sender, EventArgs e)
        {
            sbTextBox_rename_Leave(null, null);
            // A column header click (tmpRow < 0) makes this a keyframe paste, which skips the
            // paste button gate in doPaste.
            doPaste(copyInfo.tmpRow < 0);
        }
        #endregion
    }
}
