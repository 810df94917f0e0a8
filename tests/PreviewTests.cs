/*
 * Tests the effect preview of an EffectEditPanel through the PreviewPanel fixture, which looks up
 * the preview, the timeline grid and the play-time track bar by control name. The fixture raises
 * key, mouse and wheel input by calling the controls' private handlers, then pumps messages so
 * timers and UI updates run before a test reads state. The panel, its form and the motion under
 * edit (rom) come from PanelFixture. The test classes cover playing and scrubbing, zoom limits,
 * display switches and image choices, and moving layers by drag and arrow keys. Timings are frames
 * at 60 per second, and the sample's frames start at 0, 10 and 20.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Yukar.Common.Resource;
using Yukar.Tool.Controls;

namespace EffectEditorPlugin.Tests
{
    /// <summary>An EffectEditPanel on the sample motion in a shown form, with its preview.</summary>
    sealed class PreviewPanel : PanelFixture
    {
        /// <summary>
        /// Looked up once in the constructor, so every test step reads the same control instances.
        /// </summary>
        public readonly EffectPreviewControl preview;
        public readonly DataGridView grid;
        public readonly TrackBar bar;

        public PreviewPanel() : base(null)
        {
            preview = TestUtil.Get<EffectPreviewControl>(panel, "effectPreviewControl");
            grid = TestUtil.Get<DataGridView>(panel, "dataGridView_timeline");
            bar = TestUtil.Get<TrackBar>(panel, "sbTrackBar_playTime");
        }

        /// <summary>
        /// Shortens TestUtil.Get on the panel: any named member of the panel, read as T.
        /// </summary>
        public T Get<T>(string name) => TestUtil.Get<T>(panel, name);

        public void Click(string button)
        {
            // PerformClick raises the item's click handler, and the pump lets queued work and
            // timers settle before the caller asserts.
            Get<ToolStripItem>(button).PerformClick();
            TestUtil.Pump();
        }

        /// <summary>Space on the form; no pump, so the state right after it can be read.</summary>
        public void Space() => TestUtil.Call(panel, "ParentForm_KeyDown", form, new KeyEventArgs(Keys.Space));

        /// <summary>
        /// The play-time text, h:mm:ss.fff from frames at 60 per second; frame 10 reads 0:00:00.166
        /// because 10/60 = 0.1666… is cut, not rounded.
        /// </summary>
        public string Label => Get<ToolStripItem>("toolStripLabel_playTime").Text;
        /// <summary>
        /// The frame the preview is drawing, read from its private currentTiming field.
        /// </summary>
        public int Shown => TestUtil.Get<int>(preview, "currentTiming");
        /// <summary>
        /// The preview's private float scale; tests compare it with a precision of 3 digits.
        /// </summary>
        public float Scale => TestUtil.Get<float>(preview, "scale");
        /// <summary>
        /// The zoom spinner's decimal value, which tests compare exactly (1.1m, 2.6m).
        /// </summary>
        public decimal Spinner => Get<ToolStripNumericUpDown>("toolStripNumericUpDown_Scale").Value;

        /// <summary>The timeline columns with a selected cell.</summary>
        public int[] SelectedColumns => grid.SelectedCells.Cast<DataGridViewCell>().Select(c => c.ColumnIndex).Distinct().OrderBy(c => c).ToArray();

        /// <summary>
        /// Five fixed rows come first, then layers with the highest index on top; with nodeNum 2,
        /// layer 0 is row 6 and layer 1 is row 5.
        /// </summary>
        public int Row(int layer) => 5 + rom.nodeNum - layer - 1;

        public void Select(int layer, int column)
        {
            // Making a cell current moves the play position to that column's frame, so Select(0,
            // 1) shows frame 10.
            grid.CurrentCell = grid.Rows[Row(layer)].Cells[column];
            TestUtil.Pump();
        }

        /// <summary>A left-button drag over the preview by (dx, dy) pixels, in two moves.</summary>
        public void Drag(int dx, int dy)
        {
            // The last move and the up both land on (100 + dx, 100 + dy), so the total offset is
            // exact even when dx / 2 drops a half pixel.
            TestUtil.Call(preview, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 100, 100, 0));
            TestUtil.Call(preview, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 100 + dx / 2, 100 + dy / 2, 0));
            TestUtil.Call(preview, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 100 + dx, 100 + dy, 0));
            TestUtil.Call(preview, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 100 + dx, 100 + dy, 0));
            TestUtil.Pump();
        }

        public void Key(Keys key)
        {
            // Calls the preview's OnKeyDown directly, so the key arrives without the control
            // needing focus.
            TestUtil.Call(preview, "OnKeyDown", new KeyEventArgs(key));
            TestUtil.Pump();
        }

        public void Wheel(int delta)
        {
            // A delta of 120 is one wheel notch; the zoom tests show one notch changes the spinner
            // by 0.1.
            TestUtil.Call(preview, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 10, 10, delta));
            TestUtil.Pump();
        }
    }

    /// <summary>Jobs 1 and 2: playing, pausing, stopping and scrubbing.</summary>
    public class PreviewPlayTests
    {
        [Fact]
        public void SpacePlaysFromTheTrackBarLoopsPausesAndStopReturnsToStart()
        {
            using (var t = new PreviewPanel())
            {
                t.Click("sbToolStripButton_loop");
                Assert.True(t.preview.doLoop);
                // The bar is set and pumped before play, so play starts from frame 10 and not from
                // 0.
                t.bar.Value = 10;
                TestUtil.Pump();
                t.Space();
                Assert.True(t.preview.isPlaying);
                Assert.Equal("Pause", t.Get<ToolStripItem>("sbToolStripButton_play").Text);
                // 0:00:00.166 is frame 10 (10/60 s, cut), showing the label follows the start
                // position at once.
                Assert.Equal("0:00:00.166", t.Label);
                // Twice the 20-frame effect: a loop keeps playing.
                TestUtil.Pump(700);
                Assert.True(t.preview.isPlaying);
                // While playing, the track bar follows the shown frame.
                Assert.Equal(t.Shown, t.bar.Value);
                t.Space();
                Assert.False(t.preview.isPlaying);
                Assert.Equal("Play", t.Get<ToolStripItem>("sbToolStripButton_play").Text);
                // The timeline selects the frame at or before the shown timing.
                Assert.Equal(new[] { t.Shown >= 20 ? 2 : t.Shown >= 10 ? 1 : 0 }, t.SelectedColumns);

                // Stop resets the shown frame, the bar, the label and the column selection to
                // frame 0.
                t.Click("sbToolStripButton_stop");
                Assert.Equal(0, t.Shown);
                Assert.Equal(0, t.bar.Value);
                Assert.Equal("0:00:00.000", t.Label);
                Assert.Equal(new[] { 0 }, t.SelectedColumns);
            }
        }

        [Fact]
        public void PlayWithoutLoopStopsAtTheLastFrameAndSelectsIt()
        {
            using (var t = new PreviewPanel())
            {
                t.Click("sbToolStripButton_play");
                Assert.True(t.preview.isPlaying);
                TestUtil.Pump(700);
                Assert.False(t.preview.isPlaying);
                Assert.Equal(20, t.bar.Value);
                Assert.Equal("0:00:00.333", t.Label);
                Assert.Equal(new[] { 2 }, t.SelectedColumns);
                Assert.Equal("Play", t.Get<ToolStripItem>("sbToolStripButton_play").Text);
            }
        }

        [Fact]
        public void ScrubbingMovesThePreviewTheLabelAndTheColumn()
        {
            using (var t = new PreviewPanel())
            {
                t.bar.Value = 15;
                // The bar change is applied on a timer tick, hence the 100 ms pump before reading
                // Shown.
                TestUtil.Pump(100);
                Assert.Equal(15, t.Shown);
                Assert.Equal("0:00:00.250", t.Label);
                // Frame 15 lies between the frames at 10 and 20, so column 1 (start 10) is the one
                // selected.
                Assert.Equal(new[] { 1 }, t.SelectedColumns);
                // Several moves between two timer ticks: the last one counts.
                t.bar.Value = 3;
                t.bar.Value = 20;
                TestUtil.Pump(100);
                Assert.Equal(20, t.Shown);
                Assert.Equal(new[] { 2 }, t.SelectedColumns);
            }
        }

        [Fact]
        public void LabelSplitsFramesIntoHoursMinutesSecondsAndMilliseconds()
        {
            using (var t = new PreviewPanel())
            {
                // 3750 frames / 60 = 62.5 s, which is 0:01:02.500.
                t.Call("updatePlayTimeLabel", 3750);
                Assert.Equal("0:01:02.500", t.Label);
                // 216061 frames is 3600 s plus 61/60 s = 1.0166 s, cut to 1:00:01.016.
                t.Call("updatePlayTimeLabel", 60 * 60 * 60 + 61);
                Assert.Equal("1:00:01.016", t.Label);
            }
        }

        [Fact]
        public void TrackBarFollowsTheLastTimingAndOneFrameCannotPlay()
        {
            using (var t = new PreviewPanel())
            {
                Assert.Equal(20, t.bar.Maximum);
                // Removes frames 1 and 2 straight from the list, leaving only frame 0 at timing 0;
                // the call below is what makes the panel read the new last timing.
                t.rom.timeline.RemoveRange(1, 2);
                // A negative frame updates the maximum only.
                t.bar.Value = 0;
                t.Call("updatePlayTimeTrackBar", -1);
                Assert.Equal(0, t.bar.Maximum);
                // With one frame the maximum is 0, so play and stop are both disabled.
                Assert.False(t.Get<ToolStripItem>("sbToolStripButton_play").Enabled);
                Assert.False(t.Get<ToolStripItem>("sbToolStripButton_stop").Enabled);
            }
        }
    }

    /// <summary>Job 3: zoom by the scale button, the spinner and the wheel.</summary>
    public class PreviewZoomTests
    {
        [Fact]
        public void ScaleButtonStepsAndRepeatsWhileHeldSpinnerAndWheelZoom()
        {
            using (var t = new PreviewPanel())
            {
                var button = t.Get<ToolStripItem>("sbToolStripButton_scale");
                var left = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
                // Down and up without a pump between them give a single step.
                TestUtil.Call(button, "OnMouseDown", left);
                TestUtil.Call(button, "OnMouseUp", left);
                TestUtil.Pump();
                Assert.Equal(1.1m, t.Spinner);
                Assert.Equal(1.1f, t.Scale, 3);
                var right = new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0);
                TestUtil.Call(button, "OnMouseDown", right);
                // Holding for 900 ms gives the repeat time to fire after its initial pause.
                TestUtil.Pump(900);
                TestUtil.Call(button, "OnMouseUp", right);
                // The press, then repeats after a pause: more than one step down.
                Assert.True(t.Spinner < 1.0m, "held right button repeats: " + t.Spinner);

                // A spinner change drives the preview scale as well.
                t.Get<ToolStripNumericUpDown>("toolStripNumericUpDown_Scale").Value = 2.5m;
                TestUtil.Pump();
                Assert.Equal(2.5f, t.Scale, 3);
                // One notch is ±0.1: 2.5 → 2.6, then two notches down → 2.4.
                t.Wheel(120);
                Assert.Equal(2.6m, t.Spinner);
                t.Wheel(-120);
                t.Wheel(-120);
                Assert.Equal(2.4m, t.Spinner);
                Assert.Equal(2.4f, t.Scale, 3);
            }
        }

        [Fact]
        public void ZoomStaysWithinTheLimits()
        {
            using (var t = new PreviewPanel())
            {
                var spinner = t.Get<ToolStripNumericUpDown>("toolStripNumericUpDown_Scale");
                Assert.Equal(Yukar.Tool.Util.MINIMUM_PREVIEW_SCALE, spinner.Minimum);
                Assert.Equal(Yukar.Tool.Util.MAXIMUM_PREVIEW_SCALE, spinner.Maximum);
                // 0.05 above the minimum, a 0.1 step down would pass the limit, so the value lands
                // exactly on the minimum.
                spinner.Value = spinner.Minimum + 0.05m;
                t.Call("sbToolStripButton_scale_MouseDown", null, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
                Assert.Equal(spinner.Minimum, spinner.Value);
                t.Wheel(-120);
                Assert.Equal(spinner.Minimum, spinner.Value);
                spinner.Value = spinner.Maximum - 0.05m;
                // The same from the top: 0.05 below the maximum, a step up stops at the maximum,
                // and a wheel notch there changes nothing.
                t.Call("sbToolStripButton_scale_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                Assert.Equal(spinner.Maximum, spinner.Value);
                t.Wheel(120);
                Assert.Equal(spinner.Maximum, spinner.Value);
            }
        }
    }

    /// <summary>Job 4: markers, target and background, their images and the target position.</summary>
    public class PreviewDisplayTests
    {
        static void Choose(Form dialog, string entry, ref string firstEntry)
        {
            // The picker form holds a single ListBox; its first entry is the "Default …" choice,
            // recorded for the caller.
            var list = dialog.Controls.OfType<ListBox>().Single();
            firstEntry = list.Items[0].ToString();
            // Picks the entry by its text; a name that is not listed gives index -1, which leaves
            // nothing selected.
            list.SelectedIndex = list.Items.Cast<object>().Select(x => x.ToString()).ToList().IndexOf(entry);
            dialog.DialogResult = DialogResult.OK;
        }

        [Fact]
        public void SwitchesChooseImagesAndTargetPosition()
        {
            using (var t = new PreviewPanel())
            {
                // Each pair is a toolbar button name and the name of the preview field it toggles;
                // every flag starts true.
                foreach (var pair in new[] { ("sbToolStripButton_screenMarker", "screenMarker"), ("sbToolStripButton_layerMarker", "layerMarker"),
                    ("sbToolStripButton_target", "target"), ("sbToolStripButton_background", "background") })
                {
                    Assert.True(TestUtil.Get<bool>(t.preview, pair.Item2));
                    t.Click(pair.Item1);
                    Assert.False(TestUtil.Get<bool>(t.preview, pair.Item2));
                    t.Click(pair.Item1);
                    Assert.True(TestUtil.Get<bool>(t.preview, pair.Item2));
                }

                var sheet = Example.SampleProject.texture;
                var targetButton = t.Get<ToolStripItem>("toolStripButton_targetImage");
                string first = null;
                using (TestUtil.OnModal(f => Choose(f, "sheet", ref first)))
                    targetButton.PerformClick();
                Assert.Equal("Default target", first);
                Assert.Equal("sheet", targetButton.Text);
                // The preview keeps the chosen texture's path and loads the image into its images
                // cache under that path.
                Assert.Equal(sheet.path, t.preview.targetImagePath);
                Assert.NotNull(TestUtil.Get<System.Collections.Generic.Dictionary<string, Image>>(t.preview, "images")[sheet.path]);

                var backButton = t.Get<ToolStripItem>("toolStripButton_backgroundImage");
                using (TestUtil.OnModal(f => Choose(f, "sheet", ref first)))
                    backButton.PerformClick();
                Assert.Equal("Default background", first);
                Assert.Equal(sheet.path, t.preview.backgroundImagePath);
                // The empty entry goes back to the default.
                using (TestUtil.OnModal(f => Choose(f, "Default target", ref first)))
                    targetButton.PerformClick();
                // Choosing the default clears only the target path; the background keeps the
                // sheet.
                Assert.Equal("Default target", targetButton.Text);
                Assert.Null(t.preview.targetImagePath);
                Assert.Equal(sheet.path, t.preview.backgroundImagePath);

                var combo = t.Get<ToolStripComboBox>("toolStripComboBox_targetPosition");
                // The combo's item index equals the OrigPos value, and selecting an item writes it
                // to both the rom and the preview.
                combo.SelectedIndex = (int)NSprite.OrigPos.Foot;
                TestUtil.Pump();
                Assert.Equal(NSprite.OrigPos.Foot, t.rom.origPos);
                Assert.Equal(NSprite.OrigPos.Foot, t.preview.origPos);
            }
        }

        [Fact]
        public void CancelKeepsTheImageAndTheComboFollowsTheSprite()
        {
            using (var t = new PreviewPanel())
            {
                var sheet = Example.SampleProject.texture;
                // Setting TargetTexture from code sets the button text and the preview path, and
                // preselects the entry when the picker opens.
                t.panel.TargetTexture = sheet;
                var button = t.Get<ToolStripItem>("toolStripButton_targetImage");
                string selected = null;
                using (TestUtil.OnModal(f =>
                {
                    selected = f.Controls.OfType<ListBox>().Single().SelectedItem?.ToString();
                    f.DialogResult = DialogResult.Cancel;
                }))
                    button.PerformClick();
                // The dialog opens on the texture in use, and a cancel changes nothing.
                Assert.Equal("sheet", selected);
                Assert.Equal("sheet", button.Text);
                Assert.Equal(sheet.path, t.preview.targetImagePath);

                var other = new NSprite { name = "other", origPos = NSprite.OrigPos.Head };
                other.getFrame(0, true);
                // Swapping the rom makes the combo and the preview take the new sprite's origPos,
                // here Head.
                t.panel.setRom(other);
                TestUtil.Pump();
                Assert.Equal((int)NSprite.OrigPos.Head, t.Get<ToolStripComboBox>("toolStripComboBox_targetPosition").SelectedIndex);
                Assert.Equal(NSprite.OrigPos.Head, t.preview.origPos);
            }
        }

        [Fact]
        public void TargetPositionItemsDrawWithTheirIcons()
        {
            using (var t = new PreviewPanel())
            {
                var combo = t.Get<ToolStripComboBox>("toolStripComboBox_targetPosition");
                var icons = t.Get<Image[]>("origImages");
                // One icon per OrigPos value, indexed the same way as the combo items.
                Assert.Equal(Enum.GetValues(typeof(NSprite.OrigPos)).Length, icons.Length);
                const int H = 40;
                using (var bmp = new Bitmap(150, H))
                using (var g = Graphics.FromImage(bmp))
                {
                    for (int i = 0; i < combo.Items.Count; i++)
                    {
                        // Magenta first, so a pixel the handler leaves unpainted cannot pass for
                        // the white back colour.
                        g.Clear(Color.Magenta);
                        t.Call("ComboBox_DrawItem", combo.ComboBox, new DrawItemEventArgs(g, combo.Font, new Rectangle(0, 0, 150, H), i, DrawItemState.None, Color.Black, Color.White));
                        // Filled with the back colour; the item's icon at the left edge, centred.
                        Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(149, 0).ToArgb());
                        var icon = (Bitmap)icons[i];
                        // Scans row by row for the first fully opaque icon pixel, since
                        // semi-transparent pixels would blend with the background.
                        var opaque = Enumerable.Range(0, icon.Width * icon.Height).Select(n => new Point(n % icon.Width, n / icon.Width))
                            .First(p => icon.GetPixel(p.X, p.Y).A == 255);
                        Assert.Equal(icon.GetPixel(opaque.X, opaque.Y).ToArgb(), bmp.GetPixel(opaque.X, (H - icon.Height) / 2 + opaque.Y).ToArgb());
                    }
                }
            }
        }
    }

    /// <summary>Job 5: moving the selected layers by dragging and by the arrow keys.</summary>
    public class PreviewDragTests
    {
        /// <summary>
        /// The node's position in that frame, or null when the layer has no node there (getNode
        /// with false does not create one).
        /// </summary>
        static NSprite.PosDef Pos(NSprite rom, int frame, int layer) => rom.timeline[frame].getNode((byte)layer, false)?.pos;

        [Fact]
        public void DragAndArrowKeysMoveTheSelectedLayer()
        {
            using (var t = new PreviewPanel())
            {
                t.Select(0, 1);
                Assert.Equal(10, t.Shown);
                t.Drag(40, 20);
                Assert.Equal(60, Pos(t.rom, 1, 0).x);
                Assert.Equal(10, Pos(t.rom, 1, 0).y);
                t.Key(Keys.Left);
                t.Key(Keys.Up);
                Assert.Equal(59, Pos(t.rom, 1, 0).x);
                Assert.Equal(9, Pos(t.rom, 1, 0).y);
                // The timeline cell text is updated with the new position.
                Assert.Contains("59,9", t.grid.Rows[t.Row(0)].Cells[1].Value.ToString());
                // Only the selected layer moves: spark still has no node in frame 1.
                Assert.Null(t.rom.timeline[1].getNode(1, false));
                Assert.Equal(new[] { 1 }, t.SelectedColumns);
            }
        }

        [Fact]
        public void ANodeWithoutPositionStartsFromWhereItIsShown()
        {
            using (var t = new PreviewPanel())
            {
                // spark has no node in frame 1 and no position before it: it shows at 0, 0.
                t.Select(1, 1);
                t.Drag(-6, 4);
                // From the shown (0, 0), a (-6, 4) drag gives a new node at (-6, 4).
                Assert.Equal(-6, Pos(t.rom, 1, 1).x);
                Assert.Equal(4, Pos(t.rom, 1, 1).y);
                // body without a position in frame 2 shows at frame 1's 20, -10 and moves from there.
                t.rom.timeline[2].getNode(0, false).pos = null;
                t.Select(0, 2);
                t.Key(Keys.Down);
                // Down adds 1 to y: -10 → -9, while x stays at frame 1's 20.
                Assert.Equal(20, Pos(t.rom, 2, 0).x);
                Assert.Equal(-9, Pos(t.rom, 2, 0).y);
            }
        }

        [Fact]
        public void OtherKeysOrNoSelectedLayerMoveNothing()
        {
            using (var t = new PreviewPanel())
            {
                var before = Save(t.rom);
                t.Select(0, 1);
                t.Key(Keys.A);
                t.Key(Keys.Space);
                // The sound row of frame 1: no layer selected.
                t.grid.CurrentCell = t.grid.Rows[4].Cells[1];
                TestUtil.Pump();
                t.Key(Keys.Right);
                Assert.Equal(before, Save(t.rom));
            }
        }

        /// <summary>
        /// Serializes the motion with its own save and returns it as Base64, so two states compare
        /// as strings.
        /// </summary>
        static string Save(NSprite rom)
        {
            var ms = new System.IO.MemoryStream();
            rom.save(new System.IO.BinaryWriter(ms));
            return Convert.ToBase64String(ms.ToArray());
        }

        [Fact]
        public void DragOnTheColumnPastTheLastFrameAddsAFrame()
        {
            using (var t = new PreviewPanel())
            {
                t.Select(0, 2);
                // A column past the last frame, selected whole by its header (a single cell click
                // would make the frame already).
                t.grid.Columns.Add("extra", "");
                // A column index of 3 with row index -1 is a header click on the extra column,
                // followed by the selection-changed handler the grid would raise.
                t.Call("dataGridView_timeline_CellMouseClick", t.grid, new DataGridViewCellMouseEventArgs(3, -1, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)));
                t.Call("dataGridView_timeline_SelectionChanged", t.grid, EventArgs.Empty);
                // Selecting the column alone still leaves three frames; the drag below is what
                // makes the new frame.
                Assert.Equal(3, t.rom.timeline.Count);
                t.Drag(4, 2);
                // The drag appends a frame after the last one, which starts at 20.
                Assert.Equal(4, t.rom.timeline.Count);
                Assert.True(t.rom.timeline[3].timing > 20);
                // Both selected layers start from where they show at the end and move.
                Assert.Equal(44, Pos(t.rom, 3, 0).x);
                Assert.Equal(-18, Pos(t.rom, 3, 0).y);
                Assert.Equal(4, Pos(t.rom, 3, 1).x);
                // The grid gains the column, and the preview and track bar move to the new last
                // timing.
                Assert.Equal(4, t.grid.ColumnCount);
                Assert.Equal(t.rom.timeline[3].timing, t.Shown);
                Assert.Equal(t.rom.timeline[3].timing, t.bar.Maximum);
            }
        }
    }
}
