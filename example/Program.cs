// The one short host program: it does the host editor's part and no more. It makes a small
// project in the stand-in catalog, lists the plug-in as the host does, and calls PluginDef.
// With the argument "sprite" it opens the plug-in from the stand-in sprite-set editor panel.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Yukar.Common;
using Yukar.Common.Resource;
using Yukar.Common.Rom;
using Yukar.Tool;

namespace Example
{
    public static class SampleProject
    {
        /// <summary>
        /// Build fills these fields; they stay null until it has run, so Main reads them only after
        /// calling Build.
        /// </summary>
        public static Catalog catalog;
        public static NSpriteSet spriteSet, systemSet;
        public static NSprite motion;
        public static Texture texture;
        public static SoundResource sound;

        /// <summary>Makes a small project in dir and hands its catalog to the host's manager.</summary>
        public static Catalog Build(string dir)
        {
            // The folder must exist before bmp.Save writes sheet.png into it, and CreateDirectory
            // does nothing if the folder is already there.
            Directory.CreateDirectory(dir);
            catalog = new Catalog();
            // The host's manager receives this same catalog object before any item is added, so it
            // sees everything that add puts in later.
            CatalogManager.getSelf().catalog = catalog;
            CatalogManager.getSelf().projectDir = dir;

            // A sprite sheet: a small PNG cut into a 4 x 2 grid of numbered cells.
            string sheet = Path.Combine(dir, "sheet.png");
            using (var bmp = new Bitmap(128, 64))
            using (var g = Graphics.FromImage(bmp))
            using (var font = new Font(FontFamily.GenericSansSerif, 14))
            {
                Color[] colors = { Color.Red, Color.Orange, Color.Gold, Color.LimeGreen, Color.Teal, Color.RoyalBlue, Color.MediumPurple, Color.HotPink };
                for (int i = 0; i < 8; i++)
                {
                    // Cell i sits at column i % 4 and row i / 4, each cell 32 px square. For
                    // example, i = 5 gives (32, 32), the second cell of the bottom row.
                    var cell = new Rectangle(i % 4 * 32, i / 4 * 32, 32, 32);
                    using (var brush = new SolidBrush(colors[i]))
                        g.FillEllipse(brush, cell.X + 2, cell.Y + 2, 28, 28);
                    // Labels count from 1, so cell index 0 shows "1".
                    g.DrawString((i + 1).ToString(), font, Brushes.Black, cell.X + 8, cell.Y + 6);
                }
                bmp.Save(sheet, ImageFormat.Png);
            }
            // The 4 by 2 grid slice matches the drawing above, and every srcX (0–3) and srcY (0–1)
            // used below stays inside it.
            texture = new Texture { name = "sheet", path = sheet, slice = Texture.Slice.GRID, hsliceParam = 4, vsliceParam = 2 };
            // The signature number picks the root folder the item is filed under.
            add(texture, 4387);
            sound = new SoundResource { name = "hit", path = Path.Combine(dir, "hit.wav") };
            add(sound, 4400);

            // A motion with three frames and two layers.
            motion = new NSprite { name = "slash" };
            // graphicIndex 0 in every cell below refers to this first entry of graphics.
            motion.graphics.Add(texture.guId);
            motion.nodeNum = 2;
            motion.setLayerName(0, "body");
            motion.setLayerName(1, "spark");
            // The frames get timing 0, 10 and 20. The body moves by (20, -10) each frame and shows
            // top-row cells 0, 1 and 2. The spark shows bottom-row cells 3 and 1, rotated 0 and 90
            // degrees.
            for (int i = 0; i < 3; i++)
            {
                var frame = motion.getFrame(i, true);
                frame.timing = i * 10;
                var body = frame.getNode(0, true);
                body.cell = new NSprite.CellDef { graphicIndex = 0, srcX = i, srcY = 0 };
                body.pos = new NSprite.PosDef { x = i * 20, y = -i * 10 };
                // Frame 1 gets no spark node, so layer 1 is empty in that frame.
                if (i != 1)
                {
                    var spark = frame.getNode(1, true);
                    spark.cell = new NSprite.CellDef { graphicIndex = 0, srcX = 3 - i, srcY = 1 };
                    spark.rotate = new NSprite.RotateDef { angle = i * 45 };
                }
            }
            // timeline[0] and timeline[1] exist because the loop above made frames 0 to 2.
            motion.timeline[0].screenFlash = new NSprite.FlashDef { color = new NSprite.ColorDef { r = 255, g = 255, b = 200, a = 128 } };
            // The frame refers to the sound item through its guId.
            motion.timeline[1].se = sound.guId;
            add(motion, 4398);
            spriteSet = makeSet("Slash effect", motion, false);

            // One built-in (system) set, for the read-only and removal-warning jobs.
            var flash = new NSprite { name = "flash" };
            flash.graphics.Add(texture.guId);
            flash.getFrame(0, true).getNode(0, true).cell = new NSprite.CellDef { graphicIndex = 0, srcX = 1, srcY = 1 };
            add(flash, 4398);
            systemSet = makeSet("System flash", flash, true);
            flash.isSystem = true;
            return catalog;
        }

        /// <summary>
        /// Wraps one sprite in a one-motion set named after that sprite, then files the set and
        /// returns it.
        /// </summary>
        private static NSpriteSet makeSet(string name, NSprite sprite, bool isSystem)
        {
            var set = new NSpriteSet { name = name, isSystem = isSystem };
            var m = new NSpriteSet.Motion { name = sprite.name };
            m.sprite.setResource(sprite);
            set.motions.Add(m);
            add(set, 4399);
            return set;
        }

        /// <summary>
        /// Every item takes both steps: it is added to the catalog, then placed as a child of the
        /// root folder found for its signature.
        /// </summary>
        private static void add(RomItem item, int signature)
        {
            catalog.addItem(item, Catalog.OVERWRITE_RULES.ID);
            catalog.getRootFolderFromSignature(signature).AddChild(item, false);
        }
    }

    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            // Build runs before the PluginDef is made, so the catalog handed over is already
            // filled.
            SampleProject.Build(Path.Combine(Path.GetTempPath(), "EffectEditorExample"));
            var def = new EffectEditorPlugin.PluginDef { catalog = SampleProject.catalog };
            Console.WriteLine(def.GetName() + ": " + def.GetDescription());

            DialogResult result;
            // Only an exact first argument "sprite" opens the dialog from the panel; no argument
            // or any other one calls ShowDialog(null).
            if (args.Length > 0 && args[0] == "sprite")
            {
                var panel = new NSpriteSetEditPanel();
                // The panel's current item is the sample motion before the dialog opens.
                panel.editSettings.CurrentRom = SampleProject.motion;
                result = def.ShowDialog(panel);
                // These settings are read after ShowDialog returns, so the output shows what the
                // panel holds at that point.
                var settings = panel.editSettings;
                Console.WriteLine("preview settings kept: scale " + settings.PreviewScale + ", loop " + settings.Loop + ", target " + settings.TargetEnabled);
            }
            else
            {
                result = def.ShowDialog(null);
            }
            Console.WriteLine("result: " + result);
            // Lists every NSprite in the catalog, including "slash", built with frames 0 to 2 and
            // nodeNum 2.
            foreach (NSprite sprite in SampleProject.catalog.getFilteredItemList(typeof(NSprite)))
                Console.WriteLine(sprite.name + ": " + sprite.timeline.Count + " frames, " + sprite.nodeNum + " layers");
            // Returns 0 whatever the dialog result was.
            return 0;
        }
    }
}
