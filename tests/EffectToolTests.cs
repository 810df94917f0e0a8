/*
 * xUnit tests that open an EffectTool window on a fresh sample project and drive it through its
 * own handlers, which TestUtil reaches by name, then check the tree view and the sample catalog
 * against each other. EffectToolWindow builds the window and supplies helpers: it selects nodes by
 * a "set/motion" path, answers the resource picker, snapshots the catalog as bytes and walks child
 * controls. EffectToolJobTests covers whole jobs: listing, adding, removing, copy and paste,
 * renaming, dragging, searching, CSV export, Apply, Cancel and OK. EffectToolRuleTests checks the
 * rules under them: numbered names, the prompt for motions used by another set, and search
 * parsing. Any modal hook (Pick, Answer, OnModal) must be opened with using around the click that
 * raises the dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SBControl;
using Xunit;
using Yukar.Common;
using Yukar.Common.Resource;
using Yukar.Common.Rom;
using Sample = Example.SampleProject;

namespace EffectEditorPlugin.Tests
{
    /// <summary>An EffectTool shown on a fresh sample project, with helpers to drive it.</summary>
    public abstract class EffectToolWindow : IDisposable
    {
        protected readonly EffectTool tool;
        protected readonly MultiSelectTreeView tree;

        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts on its own fresh sample
        /// project; NewProject runs before the EffectTool is created so the window is built on that
        /// project, and the tree is looked up by field name only after Show.
        /// </summary>
        protected EffectToolWindow()
        {
            TestUtil.NewProject();
            tool = new EffectTool(EffectTool.selfDef);
            tool.Show();
            tree = TestUtil.Get<MultiSelectTreeView>(tool, "treeView_effectList");
            TestUtil.Pump();
        }

        /// <summary>
        /// Some tests close the window themselves (Cancel, OK, the second-window paste), so Close
        /// is only called while the form is not yet disposed; Dispose runs in every case.
        /// </summary>
        public void Dispose()
        {
            if (!tool.IsDisposed)
                tool.Close();
            tool.Dispose();
        }

        /// <summary>
        /// Only the first two parts of the path are read. For example, "Slash effect/slash" finds
        /// the top node whose text is "Slash effect" and then its child "slash". First throws when
        /// a name is missing, which fails the test, and a name containing '/' cannot be reached.
        /// </summary>
        protected TreeNode Node(string path)
        {
            var names = path.Split('/');
            var node = tree.Nodes.Cast<TreeNode>().First(n => n.Text == names[0]);
            return names.Length == 1 ? node : node.Nodes.Cast<TreeNode>().First(n => n.Text == names[1]);
        }

        /// <summary>
        /// The first path becomes SelectedNode and the rest are added to SelectedNodes, making a
        /// multi-selection; with no paths at all, paths[0] throws.
        /// </summary>
        protected void Select(params string[] paths)
        {
            tree.SelectedNode = Node(paths[0]);
            foreach (var path in paths.Skip(1))
                tree.SelectedNodes.Add(Node(path));
            TestUtil.Pump();
        }

        protected string[] Texts(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();

        protected string[] MotionNames(NSpriteSet set) => set.motions.Select(m => m.name).ToArray();

        /// <summary>
        /// The tree gets focus and messages are pumped before doDuplicate runs, the same state
        /// CtrlDDuplicatesTheSelectedMotion sets up before it sends the key.
        /// </summary>
        protected void Duplicate()
        {
            tree.Focus();
            TestUtil.Pump();
            TestUtil.Call(tool, "doDuplicate");
        }

        /// <summary>
        /// Handlers run this way get a null sender, so only handlers that ignore the sender can be
        /// driven through this helper.
        /// </summary>
        protected void Click(string handler) => TestUtil.Call(tool, handler, null, EventArgs.Empty);

        // Picks the entries of a SelectResourceDialog by text; a path imports that file first.
        protected static IDisposable Pick(params string[] entries)
        {
            // Entries are applied in order: an existing file path goes to importFile, and anything
            // else is selected by its display text. A text that is not in the list gives IndexOf
            // -1, and SetSelected(-1) throws, which fails the test.
            return TestUtil.OnModal(f =>
            {
                var list = TestUtil.Get<ListBox>(f, "list");
                foreach (var entry in entries)
                {
                    if (File.Exists(entry))
                        TestUtil.Call(f, "importFile", entry);
                    else
                        list.SetSelected(list.Items.Cast<object>().Select(x => x.ToString()).ToList().IndexOf(entry), true);
                }
                // Setting DialogResult on a modal form closes it and reports OK to the code that
                // showed it.
                f.DialogResult = DialogResult.OK;
            });
        }

        /// <summary>
        /// Serializes the whole catalog list so that two states can be compared by value, as the
        /// Apply and Cancel test does with its before, applied and after snapshots.
        /// </summary>
        protected static byte[] CatalogBytes()
        {
            using (var ms = new MemoryStream())
            {
                Sample.catalog.save(Sample.catalog.getFullList(), ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Yields each control before its descendants, depth first; tests use it to find controls
        /// in a modal form by type and text when they have no field name to look up.
        /// </summary>
        protected static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (var child in AllControls(c))
                    yield return child;
            }
        }

    }

    /// <summary>The EffectTool window's jobs, through its own handlers.</summary>
    public class EffectToolJobTests : EffectToolWindow
    {
        [Fact]
        public void ListsSetsWithMotionsAndOpensTheChosenMotion()
        {
            // The sample project holds these two sets in this order, and Slash effect has the one
            // motion slash.
            Assert.Equal(new[] { "Slash effect", "System flash" }, Texts(tree.Nodes));
            Assert.Equal(new[] { "slash" }, Texts(Node("Slash effect").Nodes));

            // Selecting a set fills the thumbnail list with its motions; each item's Tag is the
            // NSprite itself, so the test compares by reference.
            var list = TestUtil.Get<SBThumbnailListView>(tool, "sbListView1");
            Select("System flash");
            Assert.Equal(new[] { "flash" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
            Select("Slash effect");
            var item = list.Items[0];
            Assert.Same(Sample.motion, item.Tag);

            // The background worker makes the thumbnails of the shown items.
            for (int i = 0; i < 60 && Yukar.Tool.Util.GetThumbnail(Sample.motion, new Size(64, 64)) == null; i++)
                TestUtil.Pump(50);
            // The loop above polls at most 60 rounds of Pump(50) before this check fails.
            Assert.NotNull(Yukar.Tool.Util.GetThumbnail(Sample.motion, new Size(64, 64)));

            item.Selected = true;
            TestUtil.Pump();
            // Selecting the list item shows its name in the preview caption bar.
            Assert.Equal("slash", TestUtil.Get<SBCaptionBar>(tool, "sbCaptionBar_folder_preview").Text);

            // Aims at the centre of the item's bounds, e.g. bounds at (10,10) sized 64x64 give
            // (42,42), so a lookup by position lands on the item.
            var center = new Point(item.Bounds.X + item.Bounds.Width / 2, item.Bounds.Y + item.Bounds.Height / 2);
            TestUtil.Call(tool, "sbListView1_MouseDoubleClick", list, new MouseEventArgs(MouseButtons.Left, 2, center.X, center.Y, 0));
            TestUtil.Pump();
            // Opening the motion selects its tree node, shows the edit panel on that very sprite
            // and hides the list.
            Assert.Same(Node("Slash effect/slash"), tree.SelectedNode);
            var panel = TestUtil.Get<EffectEditPanel>(tool, "currentPanel");
            Assert.True(panel.Visible);
            Assert.Same(Sample.motion, TestUtil.Get<NSprite>(panel, "rom"));
            Assert.False(list.Visible);
        }

        [Fact]
        public void AddsANewSetBeforeTheSelectedOne()
        {
            // With a motion of System flash selected, the new set Sprite lands just before System
            // flash, both in the tree and among the root folder's children, and its Parent is set
            // to that root.
            Select("System flash/flash");
            using (Pick("(new)"))
                Click("toolStripButton_addSpriteSet_Click");

            Assert.Equal(new[] { "Slash effect", "Sprite", "System flash" }, Texts(tree.Nodes));
            var root = Sample.catalog.getRootFolderFromSignature(4399);
            Assert.Equal(new[] { "Slash effect", "Sprite", "System flash" }, root.Childs.Select(x => x.name));
            Assert.Same(root, root.Childs[1].Parent);
        }

        [Fact]
        public void AddsATextureMotionAndABlankOneThatOpens()
        {
            Select("Slash effect/slash");
            var panel = TestUtil.Get<EffectEditPanel>(tool, "currentPanel");
            // A new 8x8 PNG named by a fresh Guid, so runs never clash; its file name without the
            // extension becomes the imported motion's name.
            var png = Path.Combine(Path.GetTempPath(), "EffectEditorTests", Guid.NewGuid().ToString("N") + ".png");
            using (var bmp = new Bitmap(8, 8))
                bmp.Save(png);

            // The picks are applied in order: sheet and (new) are selected in the list and the PNG
            // is imported, and the new motions follow slash as Motion, sheet and then the PNG's
            // name.
            using (Pick("sheet", "(new)", png))
                Click("toolStripButton_add_Click");

            var name = Path.GetFileNameWithoutExtension(png);
            Assert.Equal(new[] { "slash", "Motion", "sheet", name }, MotionNames(Sample.spriteSet));
            Assert.Equal(new[] { "slash", "Motion", "sheet", name }, Texts(Node("Slash effect").Nodes));
            // The sheet motion uses the sample texture as its only graphic, and the first node of
            // its single timeline points its cell at index 0.
            var sheet = (NSprite)Node("Slash effect/sheet").Tag;
            Assert.Equal(new[] { Sample.texture.guId }, sheet.graphics);
            Assert.Equal(0, sheet.timeline.Single().getNode(0, false).cell.graphicIndex);
            // The imported texture reaches the open editor's cell list.
            var cells = TestUtil.Get<DataTable>(panel, "dataTableCellType");
            Assert.Contains(cells.Rows.Cast<DataRow>(), r => r[0] as string == name);

            // Selecting the blank Motion loads that sprite into the same panel.
            Select("Slash effect/Motion");
            Assert.Same(Node("Slash effect/Motion").Tag, TestUtil.Get<NSprite>(panel, "rom"));
            Assert.True(panel.Visible);
        }

        [Fact]
        public void RemovesMotionsAndSetsButKeepsSystemOnes()
        {
            // A motion and a whole set are selected together and the confirmation is answered OK.
            // Only the motion goes: its set stays because only its child was picked, and System
            // flash stays because it is a system set.
            Select("Slash effect/slash", "System flash");
            using (TestUtil.Answer(DialogResult.OK))
                Click("toolStripButton_remove_Click");

            Assert.Empty(Sample.spriteSet.motions);
            Assert.Contains(Sample.spriteSet, Sample.catalog.getFullList());
            Assert.DoesNotContain(Sample.motion, Sample.catalog.getFullList());
            Assert.Equal(new[] { "Slash effect", "System flash" }, Texts(tree.Nodes));
            Assert.Empty(Node("Slash effect").Nodes);

            // Selecting the set itself removes it from the tree and from the catalog.
            Select("Slash effect");
            Click("toolStripButton_remove_Click");
            Assert.Equal(new[] { "System flash" }, Texts(tree.Nodes));
            Assert.DoesNotContain(Sample.spriteSet, Sample.catalog.getFullList());
        }

        [Fact]
        public void CopiesCutsAndPastesIntoThisAndALaterWindow()
        {
            // The paste adds the copy at the end as Slash effect (2), with new guIds for the set
            // and its sprite, and the copy's motion points at the new sprite rather than the
            // original.
            Select("Slash effect");
            Click("ToolStripMenuItem_copy_Click");
            Click("ToolStripMenuItem_paste_Click");
            Assert.Equal(new[] { "Slash effect", "System flash", "Slash effect (2)" }, Texts(tree.Nodes));
            var copy = (NSpriteSet)Node("Slash effect (2)").Tag;
            Assert.NotEqual(Sample.spriteSet.guId, copy.guId);
            var sprite = (NSprite)Node("Slash effect (2)/slash").Tag;
            Assert.NotEqual(Sample.motion.guId, sprite.guId);
            Assert.Equal(sprite.guId, copy.motions.Single().sprite.getGuid());
            Assert.Equal(3, sprite.timeline.Count);

            // Cut asks for confirmation and takes the motion out of its set; pasting onto a motion
            // of the copy adds it there, numbered because slash is already taken.
            Select("Slash effect/slash");
            using (TestUtil.Answer(DialogResult.OK))
                Click("ToolStripMenuItem_cut_Click");
            Assert.Empty(Sample.spriteSet.motions);
            Select("Slash effect (2)/slash");
            Click("ToolStripMenuItem_paste_Click");
            Assert.Equal(new[] { "slash", "slash (2)" }, MotionNames(copy));

            // Another window opened later in the same run takes the same clipboard.
            tool.Close();
            // The first window is closed before the second opens; the buffer sits in static fields
            // of CopyInfo, so it survives for the new window.
            using (var other = new EffectTool(EffectTool.selfDef))
            {
                other.Show();
                var otherTree = TestUtil.Get<MultiSelectTreeView>(other, "treeView_effectList");
                otherTree.SelectedNode = otherTree.Nodes.Cast<TreeNode>().First(n => n.Text == "System flash");
                TestUtil.Call(other, "ToolStripMenuItem_paste_Click", null, EventArgs.Empty);
                // Pasted onto a set, motions go first.
                Assert.Equal(new[] { "slash", "flash" }, MotionNames(Sample.systemSet));
                // The pasted motion refers to a freshly made sprite, not the sample one.
                Assert.NotEqual(Sample.motion.guId, Sample.systemSet.motions[0].sprite.getGuid());
                other.Close();
            }
        }

        [Fact]
        public void CtrlDDuplicatesTheSelectedMotion()
        {
            Select("Slash effect/slash");
            tree.Focus();
            TestUtil.Pump();
            // KeyPreview lets the form's OnKeyDown see Ctrl+D even while the tree has focus; the
            // protected method is called directly below.
            Assert.True(tool.KeyPreview);
            TestUtil.Call(tool, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.D));

            Assert.Equal(new[] { "slash", "slash (2)" }, MotionNames(Sample.spriteSet));
            var dup = (NSprite)Node("Slash effect/slash (2)").Tag;
            // The duplicate is selected, gets its own guId and is registered in the catalog under
            // it.
            Assert.Same(dup, tree.SelectedNode.Tag);
            Assert.NotEqual(Sample.motion.guId, dup.guId);
            Assert.Same(dup, Sample.catalog.getItemFromGuid(dup.guId));
        }

        [Fact]
        public void RenamesByLabelRefusingNamesTakenInTheSet()
        {
            // Duplicating first creates slash (2), so renaming slash to that name collides.
            Select("Slash effect/slash");
            Duplicate();
            Select("Slash effect/slash");
            var node = Node("Slash effect/slash");

            // A name already taken in the set is refused: the dialog is answered OK, the edit is
            // cancelled and the old name stays.
            var taken = new NodeLabelEditEventArgs(node, "slash (2)");
            using (TestUtil.Answer(DialogResult.OK))
                TestUtil.Call(tool, "treeView_effectList_AfterLabelEdit", tree, taken);
            Assert.True(taken.CancelEdit);
            Assert.Equal("slash", Sample.motion.name);

            // A free name renames both the sprite and the set's motion entry that lists it.
            TestUtil.Call(tool, "treeView_effectList_AfterLabelEdit", tree, new NodeLabelEditEventArgs(node, "cut"));
            Assert.Equal("cut", Sample.motion.name);
            Assert.Equal("cut", Sample.spriteSet.motions[0].name);

            // Label editing of a system set is refused before it starts.
            var system = new NodeLabelEditEventArgs(Node("System flash"));
            TestUtil.Call(tool, "treeView_effectList_BeforeLabelEdit", tree, system);
            Assert.True(system.CancelEdit);
        }

        [Fact]
        public void DragsAMotionIntoAnotherSet()
        {
            Sample.systemSet.isSystem = false;
            var target = Node("System flash");
            var bounds = target.Bounds;
            // DragEventArgs carries screen coordinates, so a point 2 pixels inside the target
            // node's left edge and at its vertical middle is converted, e.g. bounds (20,18,80,16)
            // give client point (22,26); the dragged data is an array of TreeNodes.
            var at = tree.PointToScreen(new Point(bounds.X + 2, bounds.Y + bounds.Height / 2));
            var data = new DataObject(new[] { Node("Slash effect/slash") });
            // The drop runs on the tree with Move both allowed and chosen; the motion is appended
            // after flash and leaves its old set.
            TestUtil.Call(tree, "OnDragDrop", new DragEventArgs(data, 0, at.X, at.Y, DragDropEffects.Move, DragDropEffects.Move));

            Assert.Equal(new[] { "flash", "slash" }, Texts(Node("System flash").Nodes));
            Assert.Equal(new[] { "flash", "slash" }, MotionNames(Sample.systemSet));
            Assert.Empty(Sample.spriteSet.motions);
        }

        [Fact]
        public void SearchBoxFiltersByWordsAndTags()
        {
            Sample.systemSet.tags = "#glow";
            var caption = TestUtil.Get<SBCaptionBar>(tool, "captionBar_mapList");
            caption.SearchText = "slash";
            // Matching on words ignores case, and a matching set is listed together with its
            // motions.
            Assert.Equal(new[] { "Slash effect", "slash" }, tree.ParseAllNodes().Select(n => n.Text));
            // Tags also match regardless of case, so #GLOW finds the set tagged #glow.
            caption.SearchText = "#GLOW";
            Assert.Equal(new[] { "System flash", "flash" }, tree.ParseAllNodes().Select(n => n.Text));
            caption.SearchText = "";
            // An empty search shows all four nodes again: two sets and two motions.
            Assert.Equal(4, tree.ParseAllNodes().Count());
        }

        [Fact]
        public void ExportsTheSelectedMotionAsCsv()
        {
            var file = Path.Combine(Path.GetTempPath(), "EffectEditorTests", Guid.NewGuid().ToString("N") + ".csv");
            Select("Slash effect/slash");
            using (TestUtil.OnModal(f =>
            {
                // The file dialog offers the motion's name; it is given a full path and saved.
                AllControls(f).OfType<ComboBox>().First(c => c.Text == "slash").Text = file;
                // The click is queued with BeginInvoke so that it runs on the message loop after
                // this hook returns.
                var save = AllControls(f).OfType<Button>().First(x => x.Text == "Save");
                f.BeginInvoke(new Action(save.PerformClick));
            }))
                TestUtil.Call(tool, "toolStripButton_exportCsv_Click", TestUtil.Get<ToolStripButton>(tool, "toolStripButton_exportCsv"), EventArgs.Empty);

            // The saved file holds exactly the motion's own CSV text.
            Assert.Equal(Sample.motion.saveToCsv(Sample.catalog), File.ReadAllText(file));

            // Exporting all writes one file a sprite; a name taken by another set's motion is numbered.
            Select("Slash effect");
            Duplicate();
            var dir = Path.Combine(Path.GetTempPath(), "EffectEditorTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            using (TestUtil.OnModal(f =>
            {
                // The target folder is set on the FolderBrowserDialog reached through the first
                // tree view in the modal form.
                TestUtil.Get<FolderBrowserDialog>(AllControls(f).OfType<TreeView>().First(), "parentDialog").SelectedPath = dir;
                f.BeginInvoke(new Action(AllControls(f).OfType<Button>().First(x => x.Text == "OK").PerformClick));
            }))
                Click("toolStripButton_exportCsv_Click");
            // Three sprites give three files: flash, slash from the original set, and slash (2)
            // for the duplicate set's slash, because the name slash is already taken.
            Assert.Equal(new[] { "flash.csv", "slash (2).csv", "slash.csv" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(x => x));
        }

        [Fact]
        public void ApplySetsThePointCancelReturnsTo()
        {
            var before = CatalogBytes();
            Select("Slash effect/slash");
            // A rename through the label handler is enough to mark the tool as changed.
            TestUtil.Call(tool, "treeView_effectList_AfterLabelEdit", tree, new NodeLabelEditEventArgs(Node("Slash effect/slash"), "cut"));
            // The is-true test treats a null or non-bool result as false.
            Assert.True(TestUtil.Call(tool, "haveChangedItem") is true);
            tool.EnableApplyButton = true;
            // Apply clears the changed flag and the Apply button, and the catalog now differs from
            // its starting bytes.
            TestUtil.Call(tool, "EffectTool_OnApply", null, EventArgs.Empty);
            Assert.False(tool.EnableApplyButton);
            Assert.False(TestUtil.Call(tool, "haveChangedItem") is true);
            var applied = CatalogBytes();
            Assert.NotEqual(before, applied);

            // After Apply: delete, add, paste, edit; Cancel comes back to the applied state.
            Select("Slash effect");
            Click("ToolStripMenuItem_copy_Click");
            Click("ToolStripMenuItem_paste_Click");
            using (Pick("sheet"))
                Click("toolStripButton_add_Click");
            Select("Slash effect/cut");
            using (TestUtil.Answer(DialogResult.OK))
                Click("toolStripButton_remove_Click");
            // This edit goes straight to the rom, not through any handler, and Cancel must still
            // undo it.
            Sample.systemSet.motions[0].name = "edited";

            TestUtil.Get<Button>(tool, "cancelButton").PerformClick();
            TestUtil.Pump();
            // Cancel closes the window; either disposed or merely hidden is accepted.
            Assert.True(tool.IsDisposed || !tool.Visible);
            // The catalog returns to the applied bytes, and the sample motion object itself is
            // back in the catalog under its guId, still named cut.
            Assert.Equal(applied, CatalogBytes());
            Assert.Equal("cut", Sample.motion.name);
            Assert.Same(Sample.motion, Sample.catalog.getItemFromGuid(Sample.motion.guId));
        }

        [Fact]
        public void OkKeepsTheChanges()
        {
            Select("Slash effect/slash");
            Duplicate();
            // OK closes the window with DialogResult.OK and keeps the duplicate.
            TestUtil.Get<Button>(tool, "okButton").PerformClick();
            TestUtil.Pump();
            Assert.Equal(DialogResult.OK, tool.DialogResult);
            Assert.Equal(new[] { "slash", "slash (2)" }, MotionNames(Sample.spriteSet));
        }
    }

    /// <summary>The rules the jobs rest on: renaming of copies, the used-resource check, search words.</summary>
    public class EffectToolRuleTests : EffectToolWindow
    {
        [Fact]
        public void DuplicatesAndPastesTakeNumberedNamesAndFreshIds()
        {
            Select("Slash effect");
            Duplicate();
            Select("Slash effect");
            Duplicate();
            // Each duplicate is inserted right after the original, so the later one, (3), sits
            // before (2).
            Assert.Equal(new[] { "Slash effect", "Slash effect (3)", "Slash effect (2)", "System flash" }, Texts(tree.Nodes));
            var root = Sample.catalog.getRootFolderFromSignature(4399);
            Assert.All(root.Childs, x => Assert.Same(root, x.Parent));
            var sprites = new[] { "Slash effect", "Slash effect (2)", "Slash effect (3)" }.Select(n => (NSprite)Node(n + "/slash").Tag).ToList();
            // Each copy's sprite has a distinct guId, and each can be looked up in the catalog.
            Assert.Equal(3, sprites.Select(x => x.guId).Distinct().Count());
            Assert.All(sprites, x => Assert.Same(x, Sample.catalog.getItemFromGuid(x.guId)));

            Select("Slash effect/slash");
            Click("ToolStripMenuItem_copy_Click");
            Click("ToolStripMenuItem_paste_Click");
            Select("Slash effect/slash (2)");
            Duplicate();
            // Pasting onto slash gives slash (2); duplicating slash (2) takes the next free
            // number, slash (3), rather than adding a second suffix.
            Assert.Equal(new[] { "slash", "slash (2)", "slash (3)" }, MotionNames(Sample.spriteSet));
        }

        [Fact]
        public void RemovingAMotionAsksOnlyWhenAnotherSetUsesIt()
        {
            // Another set lists the sample motion too: it uses it from outside.
            var other = new NSpriteSet { name = "Other" };
            var m = new NSpriteSet.Motion { name = "slash" };
            // The entry's sprite reference points at the sample motion, so Other uses it from
            // outside Slash effect.
            m.sprite.setResource(Sample.motion);
            other.motions.Add(m);
            // The set is added with the ID overwrite rule.
            Sample.catalog.addItem(other, Catalog.OVERWRITE_RULES.ID);

            string asked = null;
            Select("Slash effect/slash");
            // The hook records the message and answers Cancel, so this first click removes
            // nothing; the message names the outside user Other, not the motion's own set.
            using (TestUtil.OnModal(f => { asked = TestUtil.Get<string>(f, "msgbox_text"); f.DialogResult = DialogResult.Cancel; }))
                Click("toolStripButton_remove_Click");
            Assert.Contains("Other", asked);
            Assert.DoesNotContain("Slash effect", asked);
            Assert.Single(Sample.spriteSet.motions);

            // Answering Yes removes the motion, and the set Other leaves the catalog as well,
            // while Slash effect stays.
            using (TestUtil.Answer(DialogResult.Yes))
                Click("toolStripButton_remove_Click");
            Assert.Empty(Sample.spriteSet.motions);
            Assert.Contains(Sample.spriteSet, Sample.catalog.getFullList());
            Assert.DoesNotContain(other, Sample.catalog.getFullList());
        }

        [Fact]
        public void SearchSplitsWordsAndTagsOnWideAndNarrowSeparators()
        {
            var keywords = new List<string>();
            var tags = new List<string>();
            // The input mixes an ideographic space (U+3000), a fullwidth comma (U+FF0C), an ASCII
            // comma with a space, and a fullwidth number sign (U+FF03). All of them split words,
            // words are upper-cased, and items that start with either number sign go to tags with
            // that sign kept.
            TestUtil.Call(tool, "ParseSearchText", "fire\u3000#Hot\uff0cice, \uff03big", keywords, tags);
            Assert.Equal(new[] { "FIRE", "ICE" }, keywords);
            Assert.Equal(new[] { "#HOT", "\uff03BIG" }, tags);

            // A motion is found by its set's tags.
            Sample.spriteSet.tags = "#hot";
            // A motion matches a tag held by its set; the System flash motion does not match "#HOT
            // ice".
            Assert.True((bool)TestUtil.Call(tool, "ItsTargetNode", Node("Slash effect/slash"), "#HOT"));
            Assert.False((bool)TestUtil.Call(tool, "ItsTargetNode", Node("System flash/flash"), "#HOT ice"));
        }
    }
}
