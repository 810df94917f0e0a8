using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Yukar.Common.Resource;
using Xunit;
using static Yukar.Common.Resource.NSprite;

namespace EffectEditorPlugin.Tests
{
    /// <summary>
    /// Copy, cut, paste, delete, undo and redo on the timeline, and the read-only view, through an
    /// EffectEditPanel on the sample motion (rows: 0 start, 1 duration, 2 screen flash, 3 target
    /// flash, 4 sound, 5 "spark" = layer 1, 6 "body" = layer 0; frames at 0, 10, 20).
    /// </summary>
    public class ClipboardUndoTests : IDisposable
    {
        const int Flash = 2, Sound = 4, Spark = 5, Body = 6;
        readonly Form form = new Form { Size = new Size(1200, 800) };
        EffectEditPanel panel;
        DataGridView grid;
        NSprite rom;

        public ClipboardUndoTests()
        {
            TestUtil.NewProject();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        void Open(NSprite sprite = null)
        {
            rom = sprite ?? Example.SampleProject.motion;
            panel = new EffectEditPanel(rom, null) { Dock = DockStyle.Fill };
            form.Controls.Add(panel);
            form.Show();
            TestUtil.Pump(200);
            grid = TestUtil.Get<DataGridView>(panel, "dataGridView_timeline");
        }

        /// <summary>A left click: on a cell (col, row), a column header (row -1) or a row header (col -1).</summary>
        void Click(int col, int row)
        {
            grid.ClearSelection();
            if (row >= 0 && col < 0)
                grid.Rows[row].Selected = true;
            else if (row >= 0)
            {
                grid.CurrentCell = grid.Rows[row].Cells[col];
                grid.ClearSelection();
                grid.Rows[row].Cells[col].Selected = true;
            }
            TestUtil.Call(panel, "dataGridView_timeline_CellMouseClick", grid,
                new DataGridViewCellMouseEventArgs(col, row, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
        }

        /// <summary>Drags the selection on to one more cell (no click event, as with the mouse).</summary>
        void Extend(int col, int row)
        {
            grid.Rows[row].Cells[col].Selected = true;
        }

        void Key(Keys key)
        {
            TestUtil.Call(panel, "ParentForm_KeyDown", form, new KeyEventArgs(Keys.Control | key));
            TestUtil.Pump(100);
        }

        void Menu(string handler)
        {
            TestUtil.Call(panel, handler, null, EventArgs.Empty);
            TestUtil.Pump(100);
        }

        bool On(string item) => TestUtil.Get<ToolStripItem>(panel, item).Enabled;
        int[] Timings => rom.timeline.Select(f => f.timing).ToArray();
        NodeDef Node(int frame, byte layer) => rom.timeline[frame].getNode(layer, false);
        int? PosX(int frame, byte layer) => Node(frame, layer)?.pos?.x;

        static byte[] Save(NSprite sprite)
        {
            using (var ms = new MemoryStream())
            using (var bw = new BinaryWriter(ms))
            {
                sprite.save(bw);
                return ms.ToArray();
            }
        }

        // Job 1: cells.
        [Fact]
        public void CopiedCellPastedOverALargerSelectionFillsIt()
        {
            Open();
            Click(0, Body);
            Key(Keys.C);
            Click(1, Body);
            Extend(2, Body);
            Assert.True(On("sbToolStripButton_paste"));
            Key(Keys.V);

            Assert.Equal(new int?[] { 0, 0, 0 }, new[] { PosX(0, 0), PosX(1, 0), PosX(2, 0) });
            Assert.Equal(0, Node(2, 0).cell.srcX);
            Assert.Equal(90, Node(2, 1).rotate.angle);
        }

        // Ctrl+V on a selected column pastes only where the Paste button is on: not with nothing
        // copied, nor a copied layer cell into the column's rows.
        [Fact]
        public void CtrlVOnAColumnPastesOnlyWherePasteIsOn()
        {
            Open();
            Click(1, -1);
            Key(Keys.V);
            Click(0, Body);
            Key(Keys.C);
            Click(1, -1);
            Assert.False(On("sbToolStripButton_paste"));
            Key(Keys.V);
            Assert.Equal(20, PosX(1, 0));
            Assert.Null(rom.timeline[1].screenFlash);
        }

        // Job 2: whole frames.
        [Fact]
        public void FramePasteInsertMakesRoomAndDeleteClosesTheGap()
        {
            Open();
            Click(1, -1);
            Key(Keys.C);
            Click(0, -1);
            Menu("ToolStripMenuItem_pasteInsertFrame_Click");
            Assert.Equal(new[] { 0, 10, 20, 30 }, Timings);
            Assert.Equal(20, PosX(0, 0));
            Assert.Equal(0, PosX(1, 0));

            Click(1, -1);
            using (TestUtil.Answer(DialogResult.OK))
                Menu("toolStripMenuItem_delete_Click");
            Assert.Equal(new[] { 0, 10, 20 }, Timings);
            Assert.Equal(new int?[] { 20, 20, 40 }, new[] { PosX(0, 0), PosX(1, 0), PosX(2, 0) });
        }

        // Job 3: whole layers.
        [Fact]
        public void CopiedMaskLayerPastesAsAMask()
        {
            var sparkAt20 = Example.SampleProject.motion.timeline[2].getNode(1, false);
            Example.SampleProject.motion.getLayerInfo(1).type = LayerSettings.LayerType.MASK;
            Open();
            Click(-1, Spark);
            Menu("ToolStripMenuItem_copy_Click");
            Click(-1, Body);
            Menu("toolStripMenuItem_pasteLayer_Click");

            Assert.Equal(LayerSettings.LayerType.MASK, rom.getLayerInfo(0).type);
            Assert.Equal(sparkAt20.rotate.angle, Node(2, 0).rotate.angle);
            Assert.Equal(20, PosX(1, 0)); // no spark at frame 10: body keeps its own node
        }

        // Job 4: undo and redo.
        [Fact]
        public void UndoAndRedoRestoreAnEditAndANewEditClearsRedo()
        {
            Open();
            var before = Save(rom);
            Click(0, Body);
            Key(Keys.C);
            Click(1, Body);
            Key(Keys.V);
            var pasted = Save(rom);

            Key(Keys.Z);
            Assert.Equal(before, Save(rom));
            Assert.Equal(new[] { 1, Body }, new[] { grid.CurrentCell.ColumnIndex, grid.CurrentCell.RowIndex });
            Key(Keys.Y);
            Assert.Equal(pasted, Save(rom));

            Key(Keys.Z);
            Click(0, Flash);
            Key(Keys.X);
            var cut = Save(rom);
            Key(Keys.Y);
            Assert.Equal(cut, Save(rom));
            Assert.Null(rom.timeline[0].screenFlash);
        }

        // Job 5: a system motion opens read-only in EffectTool.
        [Fact]
        public void SystemMotionOpensReadOnlyButLoopStillWorks()
        {
            var def = TestUtil.NewProject();
            var flash = (NSprite)Example.SampleProject.systemSet.motions[0].sprite.getResource(def.catalog);
            var original = Save(flash);
            var seen = new Dictionary<string, bool>();
            using (TestUtil.OnModal(f =>
            {
                var tree = TestUtil.Get<TreeView>(f, "treeView_effectList");
                var setNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "System flash");
                setNode.Expand();
                tree.SelectedNode = setNode.Nodes[0];
                panel = TestUtil.Get<EffectEditPanel>(f, "currentPanel");
                grid = TestUtil.Get<DataGridView>(panel, "dataGridView_timeline");
                foreach (var name in new[] { "sbToolStripButton_addFrame", "sbToolStripButton_copy", "sbToolStripButton_loop" })
                    seen[name] = On(name);
                seen["grid"] = grid.Enabled;
                Click(0, -1);
                seen["delete"] = On("sbToolStripButton_delete");
                seen["asked to delete"] = false;
                using (TestUtil.OnModal(m => { seen["asked to delete"] = true; m.DialogResult = DialogResult.OK; }))
                {
                    TestUtil.Call(panel, "ParentForm_KeyDown", f, new KeyEventArgs(Keys.Control | Keys.X));
                    TestUtil.Pump(200);
                }
                f.DialogResult = DialogResult.Cancel;
            }))
                def.ShowDialog(null);

            Assert.False(seen["sbToolStripButton_addFrame"]);
            Assert.False(seen["sbToolStripButton_copy"]);
            Assert.False(seen["delete"]);
            Assert.False(seen["asked to delete"]);
            Assert.True(seen["sbToolStripButton_loop"]);
            Assert.True(seen["grid"]);
            Assert.Equal(original, Save(flash));
        }

        // The copy buffer: a block keeps its layout, layer cells carry their texture by guid.
        [Fact]
        public void CopiedBlockKeepsItsLayoutAndCellsCarryTheirTextureAcrossSprites()
        {
            Open();
            Click(0, Spark);
            Extend(1, Spark);
            Extend(0, Body);
            Extend(1, Body);
            Key(Keys.C);
            Click(1, Spark);
            Key(Keys.V);
            // Frame 0's spark and body go to frame 1, frame 1's (no spark) to frame 2.
            Assert.Equal(0, Node(1, 1).rotate.angle);
            Assert.Equal(0, PosX(1, 0));
            Assert.Equal(20, PosX(2, 0));
            Assert.Equal(90, Node(2, 1).rotate.angle);

            var other = new NSprite { name = "other" };
            other.graphics.Add(Guid.NewGuid());
            other.getFrame(0, true);
            panel.setRom(other);
            TestUtil.Pump(100);
            rom = other;
            Click(0, Spark); // one layer: its row is the first layer row

            Key(Keys.V);
            Assert.Equal(new[] { other.graphics[0], Example.SampleProject.texture.guId }, other.graphics.ToArray());
            // The block's top-left cell (spark at 0) lands here; the row below it is off the grid.
            Assert.Equal(1, Node(0, 0).cell.graphicIndex);
            Assert.Equal(3, Node(0, 0).cell.srcX);
            Assert.Single(other.timeline);
        }

        // Block rows that fall outside a narrower target are read past, so the next column's
        // cells still paste as copied.
        [Fact]
        public void BlockRowsOutsideTheTargetAreSkippedAndTheNextColumnStillPastes()
        {
            Example.SampleProject.motion.timeline[1].getNode(1, true).rotate = new RotateDef { angle = 45 };
            Open();
            Click(0, Spark);
            Extend(1, Spark);
            Extend(0, Body);
            Extend(1, Body);
            Key(Keys.C);
            Click(1, Spark);
            Extend(2, Spark);
            Key(Keys.V);
            Assert.Equal(new[] { 0, 45 }, new[] { Node(1, 1).rotate.angle, Node(2, 1).rotate.angle });
            Assert.Equal(new int?[] { 20, 40 }, new[] { PosX(1, 0), PosX(2, 0) });
        }

        // Paste is on only where the copied kind fits the selection.
        [Fact]
        public void PasteIsOfferedOnlyWhereTheCopiedKindFits()
        {
            Example.SampleProject.motion.getLayerInfo(1).type = LayerSettings.LayerType.MASK;
            Open();
            Click(0, Flash);
            Key(Keys.C);
            Click(2, Flash);
            Assert.True(On("sbToolStripButton_paste"));
            Click(2, Body);
            Assert.False(On("sbToolStripButton_paste"));
            Click(0, Sound);
            Assert.False(On("sbToolStripButton_paste"));
            Assert.False(On("sbToolStripButton_copy"));
            Click(1, -1);
            Assert.False(On("sbToolStripButton_paste"));

            // A mask can be pasted over a layer but not inserted as a new one.
            Click(-1, Spark);
            Menu("ToolStripMenuItem_copy_Click");
            Click(-1, Body);
            Assert.True(On("sbToolStripButton_paste"));
            TestUtil.Call(panel, "showContextMenu", grid, Point.Empty, -1, Body);
            var menu = TestUtil.Get<ContextMenuStrip>(panel, "contextMenuStrip_dataGrid");
            bool paste = On("toolStripMenuItem_pasteLayer"), insert = On("toolStripMenuItem_pasteInsertLayer");
            var mask = TestUtil.Get<ToolStripItem>(panel, "ToolStripMenuItem_insertMaskLayer");
            bool maskOnLayer = mask.Available;
            menu.Close();
            Assert.True(paste);
            Assert.False(insert);
            // Inserting a mask layer is offered on a layer only, not in the key-frame menu.
            TestUtil.Call(panel, "showContextMenu", grid, Point.Empty, 1, -1);
            bool maskOnFrame = mask.Available;
            menu.Close();
            Assert.True(maskOnLayer);
            Assert.False(maskOnFrame);
        }

        // Frame rules: a cut copies before removing; the only frame is cleared, never removed.
        [Fact]
        public void FrameCutCopiesFirstAndTheOnlyFrameIsClearedNotRemoved()
        {
            Open();
            Click(0, -1);
            using (TestUtil.Answer(DialogResult.OK))
                Key(Keys.X);
            Assert.Equal(new[] { 0, 10 }, Timings);
            Assert.Equal(20, PosX(0, 0));
            Click(1, -1);
            Menu("ToolStripMenuItem_paste_Click");
            Assert.Equal(0, PosX(1, 0));
            Assert.NotNull(rom.timeline[1].screenFlash);

            var single = new NSprite { name = "single" };
            single.getFrame(0, true).getNode(0, true).pos = new PosDef { x = 5 };
            panel.setRom(single);
            TestUtil.Pump(100);
            rom = single;
            Click(0, -1);
            using (TestUtil.Answer(DialogResult.OK))
                Menu("toolStripMenuItem_delete_Click");
            Assert.Single(rom.timeline);
            Assert.Null(Node(0, 0));
        }

        // Layer rules: paste-insert adds a filled layer; a cut asks, then removes the layer.
        [Fact]
        public void LayerPasteInsertAddsAFilledLayerAndCutRemovesTheLayer()
        {
            Open();
            Click(-1, Body);
            Menu("ToolStripMenuItem_copy_Click");
            Click(-1, Spark);
            Menu("toolStripMenuItem_pasteInsertLayer_Click");
            Assert.Equal(3, rom.nodeNum);
            Assert.Equal(new int?[] { 0, 20, 40 }, new[] { PosX(0, 1), PosX(1, 1), PosX(2, 1) });
            Assert.Equal(90, Node(2, 2).rotate.angle);

            Click(-1, Spark);
            using (TestUtil.Answer(DialogResult.Cancel))
                Menu("toolStripMenuItem_cutLayer_Click");
            Assert.Equal(3, rom.nodeNum);
            using (TestUtil.Answer(DialogResult.OK))
                Menu("toolStripMenuItem_cutLayer_Click");
            Assert.Equal(2, rom.nodeNum);
            Assert.Null(Node(2, 1).rotate);
        }

        // The undo stack: its top is the current state, repeats add nothing, and an undo into a
        // smaller grid keeps the current cell inside it.
        [Fact]
        public void UndoStackTopIsCurrentAndTheCellStaysInsideTheRestoredGrid()
        {
            Open();
            var undo = TestUtil.Get<Stack<MemoryStream>>(panel, "undoList");
            var redo = TestUtil.Get<Stack<MemoryStream>>(panel, "redoList");
            Assert.Single(undo);
            Key(Keys.Z);
            Assert.Single(undo);

            Click(1, -1);
            Key(Keys.C);
            Click(2, -1);
            Menu("ToolStripMenuItem_pasteInsertFrame_Click");
            TestUtil.Call(panel, "pushUndo", true);
            Assert.Equal(2, undo.Count);
            Assert.Equal(Save(rom), undo.Peek().ToArray());

            grid.CurrentCell = grid.Rows[Body].Cells[3];
            Key(Keys.Z);
            Assert.Equal(3, rom.timeline.Count);
            Assert.Equal(Save(rom), undo.Peek().ToArray());
            Assert.Single(redo);
            Assert.Equal(new[] { 2, Body }, new[] { grid.CurrentCell.ColumnIndex, grid.CurrentCell.RowIndex });
        }
    }
}
