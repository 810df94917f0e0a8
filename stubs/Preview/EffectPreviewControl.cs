// Stand-in for the host editor's effect preview (Yukar.Tool.Controls.EffectPreviewControl), a GL
// renderer which can't be had here: plays the sprite's timeline at 60 frames a second and draws it
// with GDI+ (not like the host), keeping the state the editing panel sets and reads.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Yukar.Tool.Controls
{
    using NSprite = Yukar.Common.Resource.NSprite;
    using Texture = Yukar.Common.Resource.Texture;
    using LayerState = Yukar.Common.Resource.NSprite.LayerSettings.LayerState;
    using NodeState = Yukar.Engine.EffectDrawer.NodeState;

    public class EffectPreviewControl : Control, IMessageFilter
    {
        const LayerState VISIBLE_BITS = LayerState.VISIBLE_VALID | LayerState.NEED_NULL_IMAGE | LayerState.VISIBLE_NONE;
        const LayerState LOCK_BITS = LayerState.LOCK_NONE | LayerState.LOCK_ON;
        // Size in world pixels of the box drawn for a layer without a loadable cell image.
        const int BOX_SIZE = 32;

        NSprite rom;
        int currentTiming;
        List<int> selectedLayers = new List<int>();
        float scale = 1;
        bool screenMarker, layerMarker, target, background;

        // Playback: the timing shown = playBase + frames elapsed on the stopwatch.
        Timer timer = new Timer { Interval = 1000 / 60 };
        Stopwatch watch = new Stopwatch();
        int playBase, rangeStart, rangeEnd = -1;
        bool playing;

        Action<int, int> dragListener;
        // The drag is reported in sprite units: the press point and the units reported since, so
        // the remainder of a division by the scale is kept and a slow drag still moves.
        Point pressMouse, reportedUnits;
        // Images by path (textures, target, background); null = the file could not be loaded.
        Dictionary<string, Image> images = new Dictionary<string, Image>();

        public event Action<int> onFrameChanged;
        public event Action<int> onWheel;
        public event Action<KeyEventArgs> onKey;

        public int screenWidth { get; set; }
        public int screenHeight { get; set; }
        public bool doLoop { get; set; }
        public NSprite.OrigPos origPos { get; set; }
        public string targetImagePath { get; set; }
        public string backgroundImagePath { get; set; }
        public bool isPlaying => playing;

        public EffectPreviewControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint
                | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            timer.Tick += timer_Tick;
        }

        public void initialize()
        {
            Invalidate();
        }

        public void finalize(bool inUnloadImages)
        {
            if (inUnloadImages)
            {
                unloadImages();
            }
        }

        public void onActive()
        {
            Invalidate();
        }

        // The host frees its GL resources here; this one stops playback and drops the images.
        public void onClose()
        {
            stop();
            unloadImages();
        }

        public void setRom(NSprite inRom)
        {
            rom = inRom;
            Invalidate();
        }

        public void unloadImages()
        {
            foreach (var image in images.Values)
            {
                image?.Dispose();
            }
            images.Clear();
        }

        public void setCurrentFrame(int inTiming, NSprite inRom)
        {
            rom = inRom;
            if (playing && inTiming != currentTiming)
            {
                // Moved from outside while playing (the play-time bar): play on from there.
                playBase = inTiming;
                watch.Restart();
            }
            currentTiming = inTiming;
            Invalidate();
        }

        public void setPlayRange(int inStart, int inEnd)
        {
            rangeStart = inStart;
            rangeEnd = inEnd;
        }

        // The range's end is taken when reached, so edits made while playing count.
        int endTiming()
        {
            int last = rom == null || rom.timeline.Count == 0 ? 0 : rom.timeline[rom.timeline.Count - 1].timing;
            return rangeEnd < 0 || rangeEnd > last ? last : rangeEnd;
        }

        // Where playback (re)starts: the range start as set now, or 0 when it is at or past the end.
        int startTiming()
        {
            return rangeStart < 0 || rangeStart >= endTiming() ? 0 : rangeStart;
        }

        public void play(NSprite inRom, bool inLoop)
        {
            rom = inRom;
            doLoop = inLoop;
            playBase = currentTiming = startTiming();
            playing = true;
            watch.Restart();
            timer.Start();
            Invalidate();
            onFrameChanged?.Invoke(currentTiming);
        }

        public void stop()
        {
            playing = false;
            timer.Stop();
            watch.Stop();
            Invalidate();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            if (!playing || rom == null)
            {
                return;
            }
            int timing = playBase + (int)(watch.ElapsedMilliseconds * 60 / 1000);
            int end = endTiming();
            if (timing > end && doLoop)
            {
                playBase = timing = startTiming();
                watch.Restart();
            }
            else if (timing >= end && !doLoop)
            {
                // Stopped at the last frame: reported after isPlaying turns false.
                currentTiming = end;
                stop();
                onFrameChanged?.Invoke(end);
                return;
            }
            if (timing != currentTiming)
            {
                currentTiming = timing;
                Invalidate();
                onFrameChanged?.Invoke(timing);
            }
        }

        public LayerState getLayerVisibleStatus(int inLayer)
        {
            return getState(inLayer) & VISIBLE_BITS;
        }

        public LayerState getLayerLockStatus(int inLayer)
        {
            return getState(inLayer) & LOCK_BITS;
        }

        public void setLayerVisibleStatus(int inLayer, LayerState inState)
        {
            setState(inLayer, VISIBLE_BITS, inState);
        }

        public void setLayerLockStatus(int inLayer, LayerState inState)
        {
            setState(inLayer, LOCK_BITS, inState);
        }

        LayerState getState(int inLayer)
        {
            return rom?.getLayerInfo(inLayer)?.state ?? 0;
        }

        void setState(int inLayer, LayerState inBits, LayerState inState)
        {
            var info = rom?.getLayerInfo(inLayer);
            if (info != null)
            {
                info.state = (info.state & ~inBits) | (inState & inBits);
                Invalidate();
            }
        }

        public void setSelectedNodes(List<int> inLayers)
        {
            selectedLayers = new List<int>(inLayers);
            Invalidate();
        }

        // The selected layers that can be moved (locked ones are left out), with the position
        // each shows at the current timing.
        public List<NodeState> SelectedNodes
        {
            get
            {
                var list = new List<NodeState>();
                if (rom == null)
                {
                    return list;
                }
                foreach (int layer in selectedLayers)
                {
                    if (layer >= 0 && layer < rom.nodeNum && getLayerLockStatus(layer) != LayerState.LOCK_ON)
                    {
                        list.Add(new NodeState(rom, (byte)layer, currentTiming));
                    }
                }
                return list;
            }
        }

        public void setScale(float inScale)
        {
            scale = inScale;
            Invalidate();
        }

        // The second argument has no known use here.
        public void setScreenMarkerEnabled(bool inEnabled, bool inUnused = true)
        {
            screenMarker = inEnabled;
            Invalidate();
        }

        public void setLayerMarkerEnabled(bool inEnabled)
        {
            layerMarker = inEnabled;
            Invalidate();
        }

        public void setTargetEnabled(bool inEnabled)
        {
            target = inEnabled;
            Invalidate();
        }

        public void setBackgroundEnabled(bool inEnabled)
        {
            background = inEnabled;
            Invalidate();
        }

        // Sound effects are not played by this stand-in.
        public void setEnableSound()
        {
        }

        public void loadTargetImage()
        {
            reloadImage(targetImagePath);
            Invalidate();
        }

        public void loadBackgroundImage()
        {
            reloadImage(backgroundImagePath);
            Invalidate();
        }

        void reloadImage(string inPath)
        {
            if (!string.IsNullOrEmpty(inPath) && images.TryGetValue(inPath, out var old))
            {
                old?.Dispose();
                images.Remove(inPath);
            }
            getImage(inPath);
        }

        Image getImage(string inPath)
        {
            if (string.IsNullOrEmpty(inPath))
            {
                return null;
            }
            if (!images.TryGetValue(inPath, out var image))
            {
                // A missing or broken file gives null, which draws as a box.
                image = Yukar.Common.Util.createImageWithoutLockFile(inPath);
                images[inPath] = image;
            }
            return image;
        }

        public void setDoDragListener(Action<int, int> inListener)
        {
            dragListener = inListener;
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
            case Keys.Up:
            case Keys.Down:
            case Keys.Left:
            case Keys.Right:
                return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            onKey?.Invoke(e);
        }

        // The wheel turned over the preview reaches it even when another control has the focus.
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Application.AddMessageFilter(this);
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            Application.RemoveMessageFilter(this);
            base.OnHandleDestroyed(e);
        }

        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            const int WM_MOUSEWHEEL = 0x020A;
            if (m.Msg != WM_MOUSEWHEEL || m.HWnd == Handle || !Visible || !ClientRectangle.Contains(PointToClient(Cursor.Position)))
            {
                return false;
            }
            int delta = (short)((long)m.WParam >> 16);
            OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 0, 0, delta));
            return true;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (e.Delta != 0)
            {
                onWheel?.Invoke(Math.Sign(e.Delta));
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            pressMouse = e.Location;
            reportedUnits = Point.Empty;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // At scale 0 nothing is drawn, so there is nothing to drag.
            if (e.Button != MouseButtons.Left || scale <= 0)
            {
                return;
            }
            var units = new Point((int)((e.X - pressMouse.X) / scale), (int)((e.Y - pressMouse.Y) / scale));
            int dx = units.X - reportedUnits.X, dy = units.Y - reportedUnits.Y;
            reportedUnits = units;
            if (dx != 0 || dy != 0)
            {
                dragListener?.Invoke(dx, dy);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            g.Clear(Color.FromArgb(48, 48, 48));
            g.InterpolationMode = InterpolationMode.NearestNeighbor;
            g.PixelOffsetMode = PixelOffsetMode.Half;
            // World (0, 0), the effect's origin, is the control's centre.
            var origin = new PointF(Width / 2f, Height / 2f);
            // With OrigPos.Screen the origin is the screen's top-left; otherwise its centre.
            bool onScreen = origPos == NSprite.OrigPos.Screen;
            float sw = screenWidth * scale, sh = screenHeight * scale;
            var screen = onScreen ? new RectangleF(origin.X, origin.Y, sw, sh)
                : new RectangleF(origin.X - sw / 2, origin.Y - sh / 2, sw, sh);

            if (background)
            {
                var image = getImage(backgroundImagePath);
                if (image != null)
                {
                    g.DrawImage(image, screen);
                }
            }
            if (target)
            {
                drawTarget(g, onScreen ? new PointF(screen.X + sw / 2, screen.Y + sh / 2) : origin);
            }
            if (rom != null)
            {
                for (int i = 0; i < rom.nodeNum; i++)
                {
                    drawLayer(g, origin, i);
                }
                // Markers go over all layers: a cross at each selected layer's shown position.
                for (int i = 0; layerMarker && i < rom.nodeNum; i++)
                {
                    if (selectedLayers.Contains(i) && getLayerVisibleStatus(i) != LayerState.VISIBLE_NONE)
                    {
                        var state = new NodeState(rom, (byte)i, currentTiming);
                        float px = origin.X + state.x * scale, py = origin.Y + state.y * scale;
                        g.DrawLine(Pens.Cyan, px - 8, py, px + 8, py);
                        g.DrawLine(Pens.Cyan, px, py - 8, px, py + 8);
                        g.DrawEllipse(Pens.Cyan, px - 5, py - 5, 10, 10);
                    }
                }
            }
            if (screenMarker)
            {
                using (var pen = new Pen(Color.Yellow) { DashStyle = DashStyle.Dash })
                {
                    g.DrawRectangle(pen, screen.X, screen.Y, screen.Width, screen.Height);
                }
            }
        }

        // The target image stands on its foot, head or centre at the origin, as origPos says.
        void drawTarget(Graphics g, PointF inAt)
        {
            var image = getImage(targetImagePath);
            float w = (image?.Width ?? 48) * scale, h = (image?.Height ?? 96) * scale;
            float top = origPos == NSprite.OrigPos.Foot ? inAt.Y - h : origPos == NSprite.OrigPos.Head ? inAt.Y : inAt.Y - h / 2;
            var rect = new RectangleF(inAt.X - w / 2, top, w, h);
            if (image != null)
            {
                g.DrawImage(image, rect);
            }
            else
            {
                g.DrawRectangle(Pens.LightGray, rect.X, rect.Y, rect.Width, rect.Height);
            }
        }

        void drawLayer(Graphics g, PointF inOrigin, int inLayer)
        {
            var info = rom.getLayerInfo(inLayer);
            var visible = getLayerVisibleStatus(inLayer);
            if (visible == LayerState.VISIBLE_NONE)
            {
                return;
            }
            var state = new NodeState(rom, (byte)inLayer, currentTiming);
            if (!state.active)
            {
                return;
            }
            // Masks and half-hidden layers draw as an outline only, without their image.
            bool outline = visible == LayerState.NEED_NULL_IMAGE || info?.type == NSprite.LayerSettings.LayerType.MASK;
            Image image = null;
            var src = new Rectangle(0, 0, BOX_SIZE, BOX_SIZE);
            if (!outline && state.cell != null)
            {
                image = getCellImage(state.cell, ref src);
            }
            float sx = state.scale == null ? 1 : (float)state.scale.x / 100, sy = state.scale == null ? 1 : (float)state.scale.y / 100;
            if (sx == 0 || sy == 0 || scale <= 0)
            {
                return;
            }
            var saved = g.Save();
            g.TranslateTransform(inOrigin.X + state.x * scale, inOrigin.Y + state.y * scale);
            if (state.rotate != null)
            {
                g.RotateTransform((float)state.rotate.angle);
            }
            g.ScaleTransform(scale * sx, scale * sy);
            var dest = new RectangleF(-src.Width / 2f, -src.Height / 2f, src.Width, src.Height);
            var c = state.color;
            float r = c == null ? 1 : unit((float)c.r), gr = c == null ? 1 : unit((float)c.g), b = c == null ? 1 : unit((float)c.b), a = c == null ? 1 : unit((float)c.a);
            if (image != null)
            {
                var matrix = new ColorMatrix { Matrix00 = r, Matrix11 = gr, Matrix22 = b, Matrix33 = a };
                using (var attributes = new ImageAttributes())
                {
                    attributes.SetColorMatrix(matrix);
                    g.DrawImage(image, Rectangle.Round(dest), src.X, src.Y, src.Width, src.Height, GraphicsUnit.Pixel, attributes);
                }
            }
            else
            {
                var colour = Color.FromArgb((int)(255 * r), (int)(255 * gr), (int)(255 * b));
                if (!outline)
                {
                    using (var brush = new SolidBrush(Color.FromArgb((int)(160 * a), colour)))
                    {
                        g.FillRectangle(brush, dest);
                    }
                }
                using (var pen = new Pen(colour, 0) { DashStyle = outline ? DashStyle.Dot : DashStyle.Solid })
                {
                    g.DrawRectangle(pen, dest.X, dest.Y, dest.Width, dest.Height);
                }
            }
            g.Restore(saved);
        }

        // ColorDef channels run 0..255; clamped to a 0..1 factor.
        static float unit(float inValue)
        {
            return Math.Max(0, Math.Min(1, inValue / 255f));
        }

        // The cell's image and its source rectangle in it, cut by the texture's slice mode: GRID
        // counts cells, FIXED gives the cell size in pixels, Distribute uses the whole image.
        Image getCellImage(NSprite.CellDef inCell, ref Rectangle outSrc)
        {
            if (inCell.graphicIndex < 0 || inCell.graphicIndex >= rom.graphics.Count)
            {
                return null;
            }
            var texture = Yukar.Common.Catalog.sInstance?.getItemFromGuid(rom.graphics[inCell.graphicIndex], false) as Texture;
            var image = getImage(texture?.path);
            if (image == null)
            {
                return null;
            }
            int w = image.Width, h = image.Height;
            if (texture.slice == Texture.Slice.GRID)
            {
                w = texture.hsliceParam > 0 ? image.Width / texture.hsliceParam : w;
                h = texture.vsliceParam > 0 ? image.Height / texture.vsliceParam : h;
            }
            else if (texture.slice == Texture.Slice.FIXED)
            {
                w = texture.hsliceParam > 0 ? texture.hsliceParam : w;
                h = texture.vsliceParam > 0 ? texture.vsliceParam : h;
            }
            int x = texture.slice == Texture.Slice.Distribute ? 0 : inCell.srcX * w, y = texture.slice == Texture.Slice.Distribute ? 0 : inCell.srcY * h;
            outSrc = Rectangle.Intersect(new Rectangle(x, y, w, h), new Rectangle(0, 0, image.Width, image.Height));
            return outSrc.Width > 0 && outSrc.Height > 0 ? image : null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
                unloadImages();
            }
            base.Dispose(disposing);
        }
    }
}
