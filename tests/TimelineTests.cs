/*
 * Tests the timeline and property grid of an EffectEditPanel through TimelinePanel, which finds
 * both PropertyGridPanel grids and calls the panel's private handlers by name. Message boxes and
 * pickers are answered through TestUtil hooks. Timeline rows 0 and 1 hold each frame's start and
 * duration, row 2 the screen flash colour and row 4 the sound; layer rows follow from the highest
 * index down. The sample has frames at 0, 10 and 20, and layers body (0) and spark (1). The tests
 * cover frames, layers, timing edits, property edits, header icons, shifting, cleanup on close,
 * layer limits and layer moves.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Yukar.Common.Resource;
using Yukar.Tool.Controls;
using static Yukar.Common.Resource.NSprite;

namespace EffectEditorPlugin.Tests
{
    /// <summary>An EffectEditPanel on the sample motion in a shown form, as SpriteEdit joins it.</summary>
    sealed class TimelinePanel : PanelFixture
    {
        /// <summary>
        /// The timeline grid and the property grid; both are PropertyGridPanel, so properties are
        /// found by key.
        /// </summary>
        public readonly PropertyGridPanel grid, props;

        public TimelinePanel() : base("SpriteEdit_")
        {
            grid = TestUtil.Get<PropertyGridPanel>(panel, "dataGridView_timeline");
            props = TestUtil.Get<PropertyGridPanel>(panel, "dataGridView_Properties");
        }

        /// <summary>
        /// A single-click event at (0, 0), for button handlers that only read which button was
        /// pressed.
        /// </summary>
        public static MouseEventArgs Mouse(MouseButtons b) => new MouseEventArgs(b, 1, 0, 0, 0);

        /// <summary>Right-clicks a row header, as the context menu's layer items need.</summary>
        public void HeaderClick(int row)
        {
            // Clearing first makes the header row the only selection when the click handler reads
            // it.
            grid.ClearSelection();
            grid.Rows[row].Selected = true;
            Call("dataGridView_timeline_CellMouseClick", grid, new DataGridViewCellMouseEventArgs(-1, row, 5, 5, Mouse(MouseButtons.Left)));
        }

        /// <summary>Selects one timeline cell, which fills the property grid.</summary>
        public void Select(int row, int col)
        {
            // Moving the cell moves the play position, whose timer then selects the whole column;
            // a click selects the single cell afterwards, as the mouse does.
            grid.CurrentCell = grid.Rows[row].Cells[col];
            // The 100 ms pump lets the play-position timer run before the single cell is selected.
            TestUtil.Pump(100);
            grid.ClearSelection();
            grid.Rows[row].Cells[col].Selected = true;
            Call("dataGridView_timeline_CellContentClick", grid, new DataGridViewCellEventArgs(col, row));
        }

        public DataGridViewCell Prop(string key)
        {
            int r = 0, c = 0;
            // Finds the row and column of a property key in the property grid; a missing key fails
            // with the key as the message.
            Assert.True(props.GetCellIndex(key, ref r, ref c), key);
            return props.Rows[r].Cells[c];
        }

        /// <summary>Types a value into a property cell, as the user's edit commits it.</summary>
        public void SetProp(string key, object value)
        {
            Prop(key).Value = value;
            // The pump lets the grid's value-changed handling write the value into the motion.
            TestUtil.Pump();
        }

        /// <summary>
        /// The cell's text, or null when the cell has no value.
        /// </summary>
        public string Cell(int row, int col) => grid.Rows[row].Cells[col].Value?.ToString();
        public string Header(int row) => grid.Rows[row].HeaderCell.Value as string;
        /// <summary>
        /// The starting frame of each frame in order, for example 0, 10, 20 for the sample.
        /// </summary>
        public int[] Timings => rom.timeline.Select(f => f.timing).ToArray();
    }

    public class TimelineJobTests
    {
        [Fact]
        public void TimelineShowsFramesFixedRowsAndLayersTopDown()
        {
            using (var t = new TimelinePanel())
            {
                Assert.Equal(new[] { "0", "0.17", "0.33" }, t.grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
                Assert.Equal(new[] { "0", "10", "20" }, Enumerable.Range(0, 3).Select(c => t.Cell(0, c)));
                Assert.Equal(new[] { "10", "10", "1" }, Enumerable.Range(0, 3).Select(c => t.Cell(1, c)));
                Assert.Equal("255,255,200,128", t.Cell(2, 0));
                Assert.Equal("hit", t.Cell(4, 1));
                Assert.Equal(new[] { "spark", "body" }, new[] { t.Header(5), t.Header(6) });
                // Every change of the cell is listed, one per line, and the row is tall enough.
                var spark0 = t.Cell(5, 0).Split('\n');
                Assert.Equal(2, spark0.Length);
                Assert.Contains("sheet,3,1", spark0[1]);
                Assert.True(t.grid.Rows[5].Height >= 2 * t.grid.Font.Height, "row height " + t.grid.Rows[5].Height);
            }
        }

        [Fact]
        public void AddFrameAppendsAndRightClickRemovesLastAskingWhenItHoldsData()
        {
            using (var t = new TimelinePanel())
            {
                t.Call("sbToolStripButton_addFrame_MouseDown", null, TimelinePanel.Mouse(MouseButtons.Left));
                Assert.Equal(new[] { 0, 10, 20, 21 }, t.Timings);
                Assert.Equal(4, t.grid.ColumnCount);
                // The new frame is empty: removed without a question.
                using (TestUtil.Answer(DialogResult.Cancel))
                    t.Call("sbToolStripButton_addFrame_MouseDown", null, TimelinePanel.Mouse(MouseButtons.Right));
                Assert.Equal(3, t.rom.timeline.Count);
                // Frame 20 holds data: Cancel keeps it, OK removes it.
                using (TestUtil.Answer(DialogResult.Cancel))
                    t.Call("sbToolStripButton_addFrame_MouseDown", null, TimelinePanel.Mouse(MouseButtons.Right));
                Assert.Equal(3, t.rom.timeline.Count);
                using (TestUtil.Answer(DialogResult.OK))
                    t.Call("sbToolStripButton_addFrame_MouseDown", null, TimelinePanel.Mouse(MouseButtons.Right));
                Assert.Equal(new[] { 0, 10 }, t.Timings);
                Assert.Equal(2, t.grid.ColumnCount);
                // The one frame left stays: the editor needs a frame.
                using (TestUtil.Answer(DialogResult.OK))
                {
                    // With OK, the first right click removes the frame at 10; the second leaves
                    // frame 0 in place.
                    t.Call("sbToolStripButton_addFrame_MouseDown", null, TimelinePanel.Mouse(MouseButtons.Right));
                    t.Call("sbToolStripButton_addFrame_MouseDown", null, TimelinePanel.Mouse(MouseButtons.Right));
                }
                Assert.Equal(new[] { 0 }, t.Timings);
            }
        }

        [Fact]
        public void LayersAreAddedRemovedInsertedDeletedAndMoved()
        {
            using (var t = new TimelinePanel())
            {
                t.Call("sbToolStripButton_addLayer_MouseDown", null, TimelinePanel.Mouse(MouseButtons.Left));
                Assert.Equal(3, t.rom.nodeNum);
                Assert.Equal(8, t.grid.RowCount);
                Assert.Equal("Layer 3", t.Header(5));
                t.Call("sbToolStripButton_addLayer_MouseDown", null, TimelinePanel.Mouse(MouseButtons.Right));
                Assert.Equal(2, t.rom.nodeNum);
                t.Call("sbToolStripButton_addMask_MouseDown", null, TimelinePanel.Mouse(MouseButtons.Left));
                Assert.Equal(LayerSettings.LayerType.MASK, t.rom.getLayerInfo(2).type);
                Assert.StartsWith("Mask", t.Header(5));
                // The layer under the new mask, layer 1, now has its mask available.
                Assert.True(t.rom.GetMaskAvailable(1));

                // Insert a layer at "body" (row 7): body and spark move up one index.
                t.HeaderClick(7);
                t.Call("ToolStripMenuItem_insertLayer_Click", null, EventArgs.Empty);
                Assert.Equal(4, t.rom.nodeNum);
                Assert.Equal(new[] { "Mask 4", "spark", "body", "Layer 1" }, Enumerable.Range(5, 4).Select(t.Header));
                // Frame 0's nodes follow their layers: body is now index 1 and spark index 2.
                Assert.Equal(new byte[] { 1, 2 }, t.rom.timeline[0].nodes.Select(n => n.index));
                // Insert a mask layer there too.
                t.HeaderClick(8);
                // Passing the mask menu item as sender makes the same insert handler add a mask
                // layer.
                var maskItem = TestUtil.Get<ToolStripMenuItem>(t.panel, "ToolStripMenuItem_insertMaskLayer");
                t.Call("ToolStripMenuItem_insertLayer_Click", maskItem, EventArgs.Empty);
                // Row 8 is layer 0 (Layer 1), so the mask is inserted at index 0.
                Assert.Equal(LayerSettings.LayerType.MASK, t.rom.getLayerInfo(0).type);
                Assert.Equal(5, t.rom.nodeNum);

                // Delete "spark" (row 6, layer 3): it holds data, so it asks.
                t.HeaderClick(6);
                using (TestUtil.Answer(DialogResult.Cancel))
                    t.Call("toolStripMenuItem_delete_Click", null, EventArgs.Empty);
                Assert.Equal(5, t.rom.nodeNum);
                t.HeaderClick(6);
                using (TestUtil.Answer(DialogResult.OK))
                    t.Call("toolStripMenuItem_delete_Click", null, EventArgs.Empty);
                Assert.Equal(4, t.rom.nodeNum);
                Assert.DoesNotContain("spark", Enumerable.Range(5, 4).Select(t.Header));
                // After the delete, frame 1 holds data only for body, which sits at index 2.
                Assert.Equal(new byte[] { 2 }, t.rom.timeline[1].nodes.Where(n => !n.isEmpty()).Select(n => n.index));

                // "body" (row 6, layer 2) moves up with the - key and back down with +.
                t.HeaderClick(6);
                t.Call("dataGridView_timeline_KeyDown", t.grid, new KeyEventArgs(Keys.OemMinus));
                Assert.Equal("body", t.Header(5));
                // Minus moves body from layer 2 to layer 3, and frame 0's positioned node is
                // renumbered with it; plus moves it back to index 2.
                Assert.Equal(3, t.rom.timeline[0].nodes.Single(n => n.pos != null).index);
                t.Call("dataGridView_timeline_KeyDown", t.grid, new KeyEventArgs(Keys.Oemplus));
                Assert.Equal("body", t.Header(6));
                Assert.Equal(2, t.rom.timeline[0].nodes.Single(n => n.pos != null).index);
            }
        }

        [Fact]
        public void EditingStartOrDurationMovesLaterFramesAndRefusedValuesChangeNothing()
        {
            using (var t = new TimelinePanel())
            {
                t.grid.Rows[0].Cells[1].Value = 15;
                t.Call("dataGridView_timeline_CellEndEdit", t.grid, new DataGridViewCellEventArgs(1, 0));
                Assert.Equal(new[] { 0, 15, 25 }, t.Timings);
                // The header follows the new start: 15/60 = 0.25; frame 0's duration becomes 15.
                Assert.Equal("0.25", t.grid.Columns[1].HeaderText);
                Assert.Equal("15", t.Cell(1, 0));
                t.grid.Rows[1].Cells[1].Value = 4;
                t.Call("dataGridView_timeline_CellEndEdit", t.grid, new DataGridViewCellEventArgs(1, 1));
                Assert.Equal(new[] { 0, 15, 19 }, t.Timings);

                // A start at or before the previous frame's is refused.
                t.grid.Rows[0].Cells[2].Value = 15;
                t.Call("dataGridView_timeline_CellEndEdit", t.grid, new DataGridViewCellEventArgs(2, 0));
                Assert.Equal(new[] { 0, 15, 19 }, t.Timings);
                // The refused edit puts the cell back to the current start, 19.
                Assert.Equal("19", t.Cell(0, 2));
            }
        }

        /// <summary>Answers the TweenSelector that a change-type row opens with the given type.</summary>
        static void PickType(TimelinePanel t, string key, int type)
        {
            // The hook sets the TweenSelector's result and OK; beginning an edit on column 1 of
            // the key's row opens it.
            using (TestUtil.OnModal(f => { ((Yukar.Tool.Popup.TweenSelector)f).result = type; f.DialogResult = DialogResult.OK; }))
                t.Call("dataGridView_Properties_CellBeginEdit", t.props, new DataGridViewCellCancelEventArgs(1, t.Prop(key).RowIndex));
        }

        /// <summary>Answers the resource picker a row opens by choosing the entry shown as name.</summary>
        static void Pick(TimelinePanel t, string key, string name)
        {
            using (TestUtil.OnModal(f =>
            {
                // Selects the entry by its shown text and confirms, as in
                // PreviewDisplayTests.Choose.
                var list = f.Controls.OfType<ListBox>().Single();
                list.SelectedIndex = list.Items.Cast<object>().Select(x => x.ToString()).ToList().IndexOf(name);
                f.DialogResult = DialogResult.OK;
            }))
                t.Call("dataGridView_Properties_CellBeginEdit", t.props, new DataGridViewCellCancelEventArgs(1, t.Prop(key).RowIndex));
        }

        [Fact]
        public void PropertyGridEditsLayerCellsFlashesAndSound()
        {
            using (var t = new TimelinePanel())
            {
                // "body" at frame 1: position (20,-10), linear; no colour, so its values are locked.
                t.Select(6, 1);
                Func<NodeDef> body = () => t.rom.timeline[1].getNode(0, false);
                Assert.True(t.Prop("R").ReadOnly);
                // Type 2 unlocks the colour rows and gives EaseIn; type 3 below gives EaseOut.
                PickType(t, "ColorDefType", 2);
                Assert.False(t.Prop("R").ReadOnly);
                t.SetProp("R", 10);
                Assert.Equal(10, body().color.r);
                Assert.Equal(InterpolateType.EaseIn, body().color.interpolate);
                PickType(t, "PosDefType", 3);
                t.SetProp("X", 55);
                Assert.Equal(InterpolateType.EaseOut, body().pos.interpolate);
                Assert.Equal(55, body().pos.x);
                // The timeline cell shows the new x with the existing y: 55,-10.
                Assert.Contains("55,-10,0", t.Cell(6, 1));
                PickType(t, "ScaleDefType", 1);
                t.SetProp("ScaleX", 150);
                PickType(t, "RotateDefType", 1);
                t.SetProp("Angle", 30);
                Assert.Equal(150, body().scale.x);
                Assert.Equal(30, body().rotate.angle);
                // Type 0 drops the change and locks its rows.
                PickType(t, "RotateDefType", 0);
                Assert.Null(body().rotate);
                Assert.True(t.Prop("Angle").ReadOnly);

                // The cell: the texture's 4 x 2 grid bounds CellX and CellY; a click on the image picks.
                Pick(t, "CellDefType", "sheet");
                // The sheet is cut 4 × 2, so CellX 9 is held to the last column, 3.
                t.SetProp("CellX", 9);
                Assert.Equal(3, body().cell.srcX);
                var box = TestUtil.Get<PictureBox>(t.panel, "pictureBox_image");
                // The 128 × 64 image is fitted into the box less one pixel and centred by ox and
                // oy. A click on image pixel (48, 48) falls in 32-pixel cell (1, 1).
                float scale = Math.Min((box.Height - 1) / 64f, (box.Width - 1) / 128f);
                int ox = (int)((box.Width - 128 * scale) / 2), oy = (int)((box.Height - 64 * scale) / 2);
                t.Call("pictureBox_image_MouseClick", box, new MouseEventArgs(MouseButtons.Left, 1, ox + (int)(48 * scale), oy + (int)(48 * scale), 0));
                Assert.Equal(new[] { 1, 1 }, new[] { body().cell.srcX, body().cell.srcY });
                Assert.Contains("sheet,1,1", t.Cell(6, 1));
                // Cut by size in pixels (8: 16 x 8 cells), the cells are counted from the image.
                Example.SampleProject.texture.slice = Texture.Slice.FIXED;
                Example.SampleProject.texture.hsliceParam = Example.SampleProject.texture.vsliceParam = 8;
                t.Select(6, 1);
                // With 8-pixel cells, image pixel (100, 52) is cell (100/8, 52/8) = (12, 6).
                t.Call("pictureBox_image_MouseClick", box, new MouseEventArgs(MouseButtons.Left, 1, ox + (int)(100 * scale), oy + (int)(52 * scale), 0));
                Assert.Equal(new[] { 12, 6 }, new[] { body().cell.srcX, body().cell.srcY });

                // A cell with no change of its own shows what earlier frames leave in force.
                t.Select(5, 1);
                // Guid.Empty means spark has no cell change of its own in frame 1. CellX shows the
                // 3 left by frame 0's "sheet,3,1" and stays read-only.
                Assert.Equal(Guid.Empty, t.Prop("CellDefType").Value);
                Assert.Equal("3", t.Prop("CellX").Value.ToString());
                Assert.True(t.Prop("CellX").ReadOnly);

                // The screen flash of frame 1 gets a colour.
                t.Select(2, 1);
                PickType(t, "ColorDefType", 1);
                t.SetProp("G", 0);
                Assert.Equal(0, t.rom.timeline[1].screenFlash.color.g);
                Assert.Equal("255,0,255,255", t.Cell(2, 1));

                // The sound of frame 0.
                t.Select(4, 0);
                Pick(t, "SE", "hit");
                // The chosen sound is stored by its guId, and the cell shows its name.
                Assert.Equal(Example.SampleProject.sound.guId, t.rom.timeline[0].se);
                Assert.Equal("hit", t.Cell(4, 0));
            }
        }

        /// <summary>
        /// Reads a bitmap from the plugin's Resources class by reflection and returns its width.
        /// Header icon positions are counted from the right edge with these widths; the flags cover
        /// public and non-public static properties.
        /// </summary>
        static int Icon(string name) => ((Image)typeof(EffectEditPanel).Assembly.GetType("EffectEditorPlugin.Properties.Resources")
            .GetProperty(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(null)).Width;

        [Fact]
        public void HeaderRenamesAndCyclesEyeLockAndMask()
        {
            using (var t = new TimelinePanel())
            {
                var box = TestUtil.Get<TextBox>(t.panel, "sbTextBox_rename");
                var click = new Func<int, DataGridViewCellMouseEventArgs>(x => new DataGridViewCellMouseEventArgs(-1, 5, x, 5, TimelinePanel.Mouse(MouseButtons.Left)));
                t.Call("dataGridView_timeline_RowHeaderMouseDoubleClick", t.grid, click(5));
                Assert.True(box.Visible);
                Assert.Equal("spark", box.Text);
                box.Text = "glow";
                t.Call("sbTextBox_rename_KeyDown", box, new KeyEventArgs(Keys.Return));
                Assert.Equal("glow", t.rom.getLayerName(1));
                Assert.Equal("glow", t.Header(5));
                t.Call("dataGridView_timeline_RowHeaderMouseDoubleClick", t.grid, click(5));
                box.Text = "zzz";
                t.Call("sbTextBox_rename_KeyDown", box, new KeyEventArgs(Keys.Escape));
                t.Call("sbTextBox_rename_Leave", box, EventArgs.Empty);
                Assert.Equal("glow", t.rom.getLayerName(1));

                // From the right edge of the header, the eye icon sits at w - 2, the lock at w -
                // eye - 2 and the mask at w - eye - lk - 2.
                int w = t.grid.RowHeadersWidth, eye = Icon("_24_eyeopen"), lk = Icon("_24_lock");
                var states = new LayerSettings.LayerState[3];
                for (int i = 0; i < 3; i++)
                {
                    t.Call("dataGridView_timeline_RowHeaderMouseClick", t.grid, click(w - 2));
                    states[i] = t.rom.getLayerInfo(1).state;
                }
                // Three clicks on the eye cycle layer 1 through these three states in order.
                Assert.Equal(new[] { LayerSettings.LayerState.NEED_NULL_IMAGE, LayerSettings.LayerState.VISIBLE_NONE, LayerSettings.LayerState.VISIBLE_VALID }, states);
                t.Call("dataGridView_timeline_RowHeaderMouseClick", t.grid, click(w - eye - 2));
                Assert.Equal(LayerSettings.LayerState.LOCK_ON, t.rom.getLayerInfo(1).state);
                t.Call("dataGridView_timeline_RowHeaderMouseClick", t.grid, click(w - eye - 2));
                Assert.Equal(LayerSettings.LayerState.LOCK_NONE, t.rom.getLayerInfo(1).state);

                // Under a mask layer the mask icon switches the mask off and on.
                t.Call("sbToolStripButton_addMask_MouseDown", null, TimelinePanel.Mouse(MouseButtons.Left));
                // Re-read because the header width can change once a mask layer exists; with
                // nodeNum 3, row 6 is layer 1.
                w = t.grid.RowHeadersWidth;
                var maskClick = new DataGridViewCellMouseEventArgs(-1, 6, w - eye - lk - 2, 5, TimelinePanel.Mouse(MouseButtons.Left));
                t.Call("dataGridView_timeline_RowHeaderMouseClick", t.grid, maskClick);
                Assert.Equal(LayerSettings.LayerState.MASK_IN_VALID, t.rom.getLayerInfo(1).state);
                t.Call("dataGridView_timeline_RowHeaderMouseClick", t.grid, maskClick);
                Assert.Equal(LayerSettings.LayerState.MASK_NONE, t.rom.getLayerInfo(1).state);
            }
        }

        [Fact]
        public void ShiftMovesEveryPositionByTheUnit()
        {
            using (var t = new TimelinePanel())
            {
                t.Select(6, 1);
                TestUtil.Get<NumericUpDown>(t.panel, "sbNumericUpDown_unit").Value = 5;
                t.Call("sbButton_shiftRight_Click", null, EventArgs.Empty);
                t.Call("sbButton_shiftUp_Click", null, EventArgs.Empty);
                Assert.Equal(new[] { "5,-5", "25,-15", "45,-25" }, t.rom.timeline.Select(f => f.getNode(0, false).pos).Select(p => p.x + "," + p.y));
                // Spark's frame 0 node has no position, and the shift leaves it null.
                Assert.Null(t.rom.timeline[0].getNode(1, false).pos);
                Assert.Contains("25,-15,0", t.Cell(6, 1));
                // An edit of the shown cell afterwards keeps the shifted position.
                PickType(t, "RotateDefType", 1);
                Assert.Contains("25,-15,0", t.Cell(6, 1));
            }
        }

        [Fact]
        public void CloseDropsUnusedGraphicsAndEmptyNodes()
        {
            using (var t = new TimelinePanel())
            {
                t.rom.graphics.Insert(0, Guid.NewGuid());
                t.rom.graphics.Add(Guid.NewGuid());
                foreach (var n in t.rom.timeline.SelectMany(f => f.nodes))
                    n.cell.graphicIndex = 1;
                t.rom.timeline[1].getNode(1, true);
                // On close, unused graphics are dropped, cell indexes renumbered to 0, and empty
                // nodes removed, leaving body alone in frame 1.
                t.panel.onClose();
                Assert.Equal(new[] { Example.SampleProject.texture.guId }, t.rom.graphics);
                Assert.All(t.rom.timeline.SelectMany(f => f.nodes), n => Assert.Equal(0, n.cell.graphicIndex));
                Assert.Single(t.rom.timeline[1].nodes);
            }
        }
    }
    public class TimelineRuleTests
    {
        [Fact]
        public void LayerCountStaysWithinOneAndThirtyTwoAndARemovedLayerLosesItsChanges()
        {
            using (var t = new TimelinePanel())
            {
                // Other buttons add or remove nothing.
                t.Call("sbToolStripButton_addLayer_MouseDown", null, TimelinePanel.Mouse(MouseButtons.Middle));
                t.Call("sbToolStripButton_addMask_MouseDown", null, TimelinePanel.Mouse(MouseButtons.Middle));
                Assert.Equal(2, t.rom.nodeNum);
                Assert.Equal(7, t.grid.RowCount);
                using (TestUtil.Answer(DialogResult.OK))
                    t.Call("sbToolStripButton_addLayer_MouseDown", null, TimelinePanel.Mouse(MouseButtons.Right));
                Assert.Equal(1, t.rom.nodeNum);
                Assert.DoesNotContain(t.rom.timeline.SelectMany(f => f.nodes), n => n.index >= 1);
                t.Call("sbToolStripButton_addLayer_MouseDown", null, TimelinePanel.Mouse(MouseButtons.Right));
                Assert.Equal(1, t.rom.nodeNum);
                for (int i = 0; i < 32; i++)
                    t.Call("sbToolStripButton_addLayer_MouseDown", null, TimelinePanel.Mouse(MouseButtons.Left));
                Assert.Equal(32, t.rom.nodeNum);
                // Row count is the 5 fixed rows plus one per layer.
                Assert.Equal(5 + 32, t.grid.RowCount);
            }
        }

        [Fact]
        public void MovingALayerKeepsEachFramesNodesInIndexOrder()
        {
            using (var t = new TimelinePanel())
            {
                t.Call("sbToolStripButton_addLayer_MouseDown", null, TimelinePanel.Mouse(MouseButtons.Left));
                t.Call("sbToolStripButton_addLayer_MouseDown", null, TimelinePanel.Mouse(MouseButtons.Left));
                for (byte i = 2; i < 4; i++)
                    t.rom.timeline[0].getNode(i, true).rotate = new RotateDef { angle = i };
                // Layer 2 (row 6) moves up to the top, then back down.
                t.HeaderClick(6);
                t.Call("dataGridView_timeline_KeyDown", t.grid, new KeyEventArgs(Keys.OemMinus));
                Assert.Equal(new byte[] { 0, 1, 2, 3 }, t.rom.timeline[0].nodes.Select(n => n.index));
                // The node that had angle 2 now sits at index 3; moving back returns it to index
                // 2.
                Assert.Equal(2, t.rom.timeline[0].getNode(3, false).rotate.angle);
                t.Call("dataGridView_timeline_KeyDown", t.grid, new KeyEventArgs(Keys.Oemplus));
                Assert.Equal(new byte[] { 0, 1, 2, 3 }, t.rom.timeline[0].nodes.Select(n => n.index));
                Assert.Equal(2, t.rom.timeline[0].getNode(2, false).rotate.angle);
            }
        }

        [Fact]
        public void AFinishedRenameIsNotAppliedAgainByLaterEdits()
        {
            using (var t = new TimelinePanel())
            {
                var box = TestUtil.Get<TextBox>(t.panel, "sbTextBox_rename");
                t.Call("dataGridView_timeline_RowHeaderMouseDoubleClick", t.grid, new DataGridViewCellMouseEventArgs(-1, 5, 5, 5, TimelinePanel.Mouse(MouseButtons.Left)));
                box.Text = "glow";
                t.Call("sbTextBox_rename_KeyDown", box, new KeyEventArgs(Keys.Return));
                t.HeaderClick(6);
                t.Call("dataGridView_timeline_KeyDown", t.grid, new KeyEventArgs(Keys.OemMinus));
                t.Call("sbToolStripButton_addFrame_MouseDown", null, TimelinePanel.Mouse(MouseButtons.Left));
                Assert.Equal(new[] { "glow", "body" }, new[] { t.rom.getLayerName(0), t.rom.getLayerName(1) });
                Assert.Equal(new[] { "body", "glow" }, new[] { t.Header(5), t.Header(6) });
            }
        }
    }
}
