using System;
using System.Windows.Forms;
using Example;
using Xunit;
using Yukar.Tool;

namespace EffectEditorPlugin.Tests
{
    /// <summary>
    /// SpriteEdit as the example opens it: PluginDef.ShowDialog on a sprite-set editor panel, the
    /// dialog driven through its panel's handlers and its own buttons while it is shown.
    /// </summary>
    public class SpriteEditTests
    {
        readonly PluginDef def = TestUtil.NewProject();
        readonly NSpriteSetEditPanel host = new NSpriteSetEditPanel();
        int questions;

        public SpriteEditTests()
        {
            host.editSettings.CurrentRom = SampleProject.motion;
        }

        /// <summary>
        /// Opens the dialog, runs act on it once shown, and answers any question it asks with
        /// answer (counted in questions). act ends by closing the dialog; the result is
        /// ShowDialog's.
        /// </summary>
        DialogResult Open(Action<SpriteEdit> act, DialogResult answer = DialogResult.No)
        {
            Exception failed = null;
            DialogResult result;
            using (TestUtil.OnModal(f =>
            {
                if (f is SpriteEdit edit)
                    edit.BeginInvoke((Action)(() =>
                    {
                        try { act(edit); }
                        catch (Exception e) { failed = e; ((Form)edit).DialogResult = DialogResult.Abort; }
                    }));
                else
                {
                    questions++;
                    f.DialogResult = answer;
                }
            }))
                result = def.ShowDialog(host);
            if (failed != null)
                throw failed;
            return result;
        }

        static EffectEditPanel Panel(SpriteEdit edit) => TestUtil.Get<EffectEditPanel>(edit, "editPanel");

        static void AddFrame(SpriteEdit edit) =>
            TestUtil.Call(Panel(edit), "sbToolStripButton_addFrame_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));

        static void Undo(SpriteEdit edit) => TestUtil.Call(Panel(edit), "doUndo");

        static bool ApplyOn(SpriteEdit edit) => TestUtil.Get<Button>(edit, "applyButton").Enabled;

        static void Press(SpriteEdit edit, string button) => TestUtil.Get<Button>(edit, button).PerformClick();

        static void CloseBox(SpriteEdit edit)
        {
            // The window's close button on the caption strip, clicked.
            var box = TestUtil.Get<Button>(edit, "closeButton");
            Assert.True(box.Visible);
            TestUtil.Call(box, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
        }

        static int Frames => SampleProject.motion.timeline.Count;

        // Job 1: stored preview settings are shown, and a Cancel close writes the changed ones
        // back so the next opening shows them.
        [Fact]
        public void PreviewSettingsAreShownAndKeptOverCancelForTheNextOpening()
        {
            var s = host.editSettings;
            s.PreviewScale = 2; s.BackgroundTexture = SampleProject.texture; s.Loop = true; s.TargetEnabled = false;
            s.ScreenMarkerEnabled = true; s.LayerMarkerEnabled = false; s.BackgroundEnabled = false;
            Open(edit =>
            {
                var panel = Panel(edit);
                Assert.Same(SampleProject.motion, panel.EditRom);
                Assert.Equal(2f, panel.PreviewScale);
                Assert.Same(SampleProject.texture, panel.BackgroundTexture);
                Assert.Null(panel.TargetTexture);
                Assert.True(panel.Loop);
                Assert.False(panel.TargetEnabled);
                Assert.False(panel.LayerMarkerEnabled);
                TestUtil.Get<ToolStripItem>(panel, "sbToolStripButton_loop").PerformClick();
                TestUtil.Get<Yukar.Tool.Controls.ToolStripNumericUpDown>(panel, "toolStripNumericUpDown_Scale").NumericUpDown.Value = 3;
                Press(edit, "cancelButton");
            });
            Assert.Equal(3f, s.PreviewScale);
            Assert.False(s.Loop);
            Assert.Same(SampleProject.texture, s.BackgroundTexture);
            Assert.False(s.TargetEnabled);

            Open(edit =>
            {
                Assert.Equal(3f, Panel(edit).PreviewScale);
                Assert.False(Panel(edit).Loop);
                Press(edit, "okButton");
            });
        }

        // Job 2: Apply follows the difference from the saved copy, and Apply moves that copy.
        [Fact]
        public void ApplyIsOnOnlyWhileTheDataDiffersFromTheSavedCopy()
        {
            var result = Open(edit =>
            {
                Assert.False(ApplyOn(edit));
                AddFrame(edit);
                Assert.True(ApplyOn(edit));
                Undo(edit);
                Assert.False(ApplyOn(edit));
                AddFrame(edit);
                Press(edit, "applyButton");
                Assert.False(ApplyOn(edit));
                // The applied data is the new point: undoing the frame now differs from it.
                Undo(edit);
                Assert.True(ApplyOn(edit));
                Press(edit, "cancelButton");
            });
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal(4, Frames);
            Assert.Equal(0, questions);
        }

        // Job 3: OK keeps the edits; Cancel rolls them back.
        [Fact]
        public void OkKeepsTheEditsAndCancelRollsThemBack()
        {
            var result = Open(edit => { AddFrame(edit); Press(edit, "cancelButton"); });
            Assert.Equal(DialogResult.Cancel, result);
            Assert.Equal(3, Frames);
            Assert.Equal(0, questions);

            result = Open(edit => { AddFrame(edit); Press(edit, "okButton"); });
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal(4, Frames);
        }

        // Closing with a layer row selected (as a click on its header leaves it) closes cleanly.
        [Fact]
        public void OkWithALayerRowSelectedCloses()
        {
            var result = Open(edit =>
            {
                var grid = TestUtil.Get<DataGridView>(Panel(edit), "dataGridView_timeline");
                grid.ClearSelection();
                grid.Rows[5].Selected = true;
                Press(edit, "okButton");
            });
            Assert.Equal(DialogResult.OK, result);
        }

        // Cancel after Apply and more edits: back to the applied data, reported as OK so the
        // caller reloads it.
        [Fact]
        public void CancelAfterApplyRestoresTheAppliedDataAndReturnsOk()
        {
            var result = Open(edit =>
            {
                AddFrame(edit);
                Press(edit, "applyButton");
                AddFrame(edit);
                AddFrame(edit);
                Press(edit, "cancelButton");
            });
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal(4, Frames);
            Assert.Equal(0, questions);
        }

        // The close button with unapplied edits asks: Yes closes keeping them, No closes rolling
        // back, Cancel keeps the dialog open with the edits.
        [Theory]
        [InlineData(DialogResult.Yes, 4)]
        [InlineData(DialogResult.No, 3)]
        [InlineData(DialogResult.Cancel, 4)]
        public void CloseButtonWithUnappliedEditsAsks(DialogResult answer, int frames)
        {
            var result = Open(edit =>
            {
                AddFrame(edit);
                CloseBox(edit);
                if (answer == DialogResult.Cancel)
                {
                    // Still open with the edit: OK can still close it, keeping the edit.
                    Assert.True(ApplyOn(edit));
                    Press(edit, "okButton");
                }
            }, answer);
            Assert.Equal(1, questions);
            Assert.Equal(answer == DialogResult.Cancel ? DialogResult.OK : DialogResult.Cancel, result);
            Assert.Equal(frames, Frames);
        }

        // An edit that was undone leaves nothing unapplied: the close button closes without
        // asking, and the settings are written back on this close too.
        [Fact]
        public void CloseButtonWithoutUnappliedEditsClosesWithoutAsking()
        {
            var result = Open(edit =>
            {
                AddFrame(edit);
                Undo(edit);
                CloseBox(edit);
            });
            Assert.Equal(DialogResult.Cancel, result);
            Assert.Equal(0, questions);
            Assert.Equal(3, Frames);
            // No settings were stored (scale 0), so the panel's defaults were shown and kept.
            Assert.Equal(1f, host.editSettings.PreviewScale);
            Assert.True(host.editSettings.TargetEnabled);
        }
    }
}
