// Stand-in for the host editor's sprite effect resource (Yukar.Common.Resource.NSprite), which
// can't be had here: a timeline of frames (timings strictly rising), each holding per-layer node
// changes, screen/target flashes and a sound; layer settings; binary save/load, CSV export and the
// property-grid view of a node (NodeDef edit properties).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;

namespace Yukar.Common.Resource
{
    public class NSprite : ResourceItem
    {
        public enum OrigPos
        {
            Center,
            Foot,
            Screen,
            Head,
        }

        // A change type in the grid is this value + 1 (0 = not set on the frame).
        public enum InterpolateType
        {
            Linear,
            EaseIn,
            EaseOut,
            EaseInOut,
        }

        public class ColorDef
        {
            public int r = 255, g = 255, b = 255, a = 255;
            // Screen layers: invert the colours under the layer.
            public bool invert;
            public InterpolateType interpolate;
            public bool isEmpty => false;

            public ColorDef() { }
            public ColorDef(ColorDef src)
            {
                r = src.r; g = src.g; b = src.b; a = src.a; invert = src.invert; interpolate = src.interpolate;
            }

            internal void save(BinaryWriter bw)
            {
                bw.Write(r); bw.Write(g); bw.Write(b); bw.Write(a); bw.Write(invert); bw.Write((int)interpolate);
            }

            internal void load(BinaryReader br)
            {
                r = br.ReadInt32(); g = br.ReadInt32(); b = br.ReadInt32(); a = br.ReadInt32();
                invert = br.ReadBoolean(); interpolate = (InterpolateType)br.ReadInt32();
            }
        }

        public class PosDef
        {
            public int x, y, z;
            public InterpolateType interpolate;
            public bool isEmpty => false;

            public PosDef() { }
            public PosDef(PosDef src)
            {
                x = src.x; y = src.y; z = src.z; interpolate = src.interpolate;
            }
        }

        public class ScaleDef
        {
            public int x = 100, y = 100;
            public InterpolateType interpolate;
            public bool isEmpty => false;

            public ScaleDef() { }
            public ScaleDef(ScaleDef src)
            {
                x = src.x; y = src.y; interpolate = src.interpolate;
            }
        }

        public class RotateDef
        {
            public int angle;
            public InterpolateType interpolate;
            public bool isEmpty => false;

            public RotateDef() { }
            public RotateDef(RotateDef src)
            {
                angle = src.angle; interpolate = src.interpolate;
            }
        }

        public class CellDef
        {
            // Index into the sprite's graphics; -1 = no graphic.
            public int graphicIndex = -1;
            public int srcX, srcY;
            public bool isEmpty => graphicIndex < 0;

            public CellDef() { }
            public CellDef(CellDef src)
            {
                graphicIndex = src.graphicIndex; srcX = src.srcX; srcY = src.srcY;
            }
        }

        public class FlashDef
        {
            public ColorDef color;

            public void save(BinaryWriter bw)
            {
                bw.Write(color != null);
                color?.save(bw);
            }

            public void load(BinaryReader br)
            {
                color = null;
                if (br.ReadBoolean())
                {
                    color = new ColorDef();
                    color.load(br);
                }
            }
        }

        // One layer's changes in one frame. The [DisplayName] properties are the property grid's
        // rows, in declaration order.
        public class NodeDef
        {
            public byte index;
            public ColorDef color;
            public PosDef pos;
            public ScaleDef scale;
            public RotateDef rotate;
            public CellDef cell;
            List<Guid> graphics;

            public NodeDef() { }
            public NodeDef(NodeDef src)
            {
                index = src.index;
                color = src.color == null ? null : new ColorDef(src.color);
                pos = src.pos == null ? null : new PosDef(src.pos);
                scale = src.scale == null ? null : new ScaleDef(src.scale);
                rotate = src.rotate == null ? null : new RotateDef(src.rotate);
                cell = src.cell == null ? null : new CellDef(src.cell);
                SE = src.SE;
                graphics = src.graphics;
            }

            public bool isEmpty()
            {
                return color == null && pos == null && scale == null && rotate == null && cell == null;
            }

            // Keeps the sprite's live graphics list for CellDefType.
            public void BeginEdit(List<Guid> inGraphics)
            {
                graphics = inGraphics;
            }

            static int getType(InterpolateType? t) => t == null ? 0 : (int)t + 1;
            static InterpolateType toInterpolate(int type) => (InterpolateType)(type - 1);

            // The values in force while a change is not set on this node (type 0): shown in the
            // grid, and taken up again when a type is chosen. A grid setting a type to 0 parks the
            // change here, so an inherited value stays on show.
            ColorDef shownColor;
            PosDef shownPos;
            ScaleDef shownScale;
            RotateDef shownRotate;
            CellDef shownCell;
            ColorDef Color => color ?? (color = shownColor == null ? new ColorDef() : new ColorDef(shownColor));
            PosDef Pos => pos ?? (pos = shownPos == null ? new PosDef() : new PosDef(shownPos));
            ScaleDef Scale => scale ?? (scale = shownScale == null ? new ScaleDef() : new ScaleDef(shownScale));
            RotateDef Rotate => rotate ?? (rotate = shownRotate == null ? new RotateDef() : new RotateDef(shownRotate));
            CellDef Cell => cell ?? (cell = shownCell == null ? new CellDef() : new CellDef(shownCell));
            ColorDef ShownColor => color ?? shownColor;
            PosDef ShownPos => pos ?? shownPos;
            ScaleDef ShownScale => scale ?? shownScale;
            RotateDef ShownRotate => rotate ?? shownRotate;
            CellDef ShownCell => cell ?? shownCell;

            [DisplayName("Color change")]
            public int ColorDefType
            {
                get { return getType(color?.interpolate); }
                set { if (value == 0) { shownColor = ShownColor; color = null; } else Color.interpolate = toInterpolate(value); }
            }
            [DisplayName("Red")]
            public int R { get { return ShownColor?.r ?? 255; } set { Color.r = value; } }
            [DisplayName("Green")]
            public int G { get { return ShownColor?.g ?? 255; } set { Color.g = value; } }
            [DisplayName("Blue")]
            public int B { get { return ShownColor?.b ?? 255; } set { Color.b = value; } }
            [DisplayName("Alpha")]
            public int A { get { return ShownColor?.a ?? 255; } set { Color.a = value; } }
            [DisplayName("Invert")]
            public bool Invert { get { return ShownColor?.invert ?? false; } set { Color.invert = value; } }

            [DisplayName("Position change")]
            public int PosDefType
            {
                get { return getType(pos?.interpolate); }
                set { if (value == 0) { shownPos = ShownPos; pos = null; } else Pos.interpolate = toInterpolate(value); }
            }
            [DisplayName("X")]
            public int X { get { return ShownPos?.x ?? 0; } set { Pos.x = value; } }
            [DisplayName("Y")]
            public int Y { get { return ShownPos?.y ?? 0; } set { Pos.y = value; } }
            [DisplayName("Z")]
            public int Z { get { return ShownPos?.z ?? 0; } set { Pos.z = value; } }

            [DisplayName("Scale change")]
            public int ScaleDefType
            {
                get { return getType(scale?.interpolate); }
                set { if (value == 0) { shownScale = ShownScale; scale = null; } else Scale.interpolate = toInterpolate(value); }
            }
            [DisplayName("Scale X (%)")]
            public int ScaleX { get { return ShownScale?.x ?? 100; } set { Scale.x = value; } }
            [DisplayName("Scale Y (%)")]
            public int ScaleY { get { return ShownScale?.y ?? 100; } set { Scale.y = value; } }

            [DisplayName("Rotation change")]
            public int RotateDefType
            {
                get { return getType(rotate?.interpolate); }
                set { if (value == 0) { shownRotate = ShownRotate; rotate = null; } else Rotate.interpolate = toInterpolate(value); }
            }
            [DisplayName("Angle")]
            public int Angle { get { return ShownRotate?.angle ?? 0; } set { Rotate.angle = value; } }

            [DisplayName("Image")]
            public Guid CellDefType
            {
                get
                {
                    int i = cell?.graphicIndex ?? -1;
                    return graphics != null && i >= 0 && i < graphics.Count ? graphics[i] : Guid.Empty;
                }
                set
                {
                    if (value == Guid.Empty)
                    {
                        shownCell = ShownCell;
                        cell = null;
                        return;
                    }
                    if (graphics == null)
                    {
                        graphics = new List<Guid>();
                    }
                    if (!graphics.Contains(value))
                    {
                        graphics.Add(value);
                    }
                    Cell.graphicIndex = graphics.IndexOf(value);
                }
            }
            [DisplayName("Cell X")]
            public int CellX { get { return ShownCell?.srcX ?? 0; } set { Cell.srcX = value; } }
            [DisplayName("Cell Y")]
            public int CellY { get { return ShownCell?.srcY ?? 0; } set { Cell.srcY = value; } }

            // Editing-only mirror of the frame's sound.
            [Category("Sound")]
            [DisplayName("Sound effect")]
            public Guid SE { get; set; }

            public Guid GetGraphicsGuid(NSprite sprite)
            {
                int i = cell?.graphicIndex ?? -1;
                return i >= 0 && i < sprite.graphics.Count ? sprite.graphics[i] : Guid.Empty;
            }

            // Points the cell at the guid in the sprite's graphics, adding it when missing.
            public void SetGraphicsGuid(NSprite sprite, Guid guid)
            {
                if (cell == null)
                {
                    return;
                }
                if (guid == Guid.Empty)
                {
                    cell.graphicIndex = -1;
                    return;
                }
                if (!sprite.graphics.Contains(guid))
                {
                    sprite.graphics.Add(guid);
                }
                cell.graphicIndex = sprite.graphics.IndexOf(guid);
            }

            public void save(BinaryWriter bw)
            {
                bw.Write(index);
                bw.Write(color != null);
                color?.save(bw);
                bw.Write(pos != null);
                if (pos != null)
                {
                    bw.Write(pos.x); bw.Write(pos.y); bw.Write(pos.z); bw.Write((int)pos.interpolate);
                }
                bw.Write(scale != null);
                if (scale != null)
                {
                    bw.Write(scale.x); bw.Write(scale.y); bw.Write((int)scale.interpolate);
                }
                bw.Write(rotate != null);
                if (rotate != null)
                {
                    bw.Write(rotate.angle); bw.Write((int)rotate.interpolate);
                }
                bw.Write(cell != null);
                if (cell != null)
                {
                    bw.Write(cell.graphicIndex); bw.Write(cell.srcX); bw.Write(cell.srcY);
                }
            }

            public void load(BinaryReader br)
            {
                index = br.ReadByte();
                color = null; pos = null; scale = null; rotate = null; cell = null;
                if (br.ReadBoolean())
                {
                    Color.load(br);
                }
                if (br.ReadBoolean())
                {
                    pos = new PosDef { x = br.ReadInt32(), y = br.ReadInt32(), z = br.ReadInt32(), interpolate = (InterpolateType)br.ReadInt32() };
                }
                if (br.ReadBoolean())
                {
                    scale = new ScaleDef { x = br.ReadInt32(), y = br.ReadInt32(), interpolate = (InterpolateType)br.ReadInt32() };
                }
                if (br.ReadBoolean())
                {
                    rotate = new RotateDef { angle = br.ReadInt32(), interpolate = (InterpolateType)br.ReadInt32() };
                }
                if (br.ReadBoolean())
                {
                    cell = new CellDef { graphicIndex = br.ReadInt32(), srcX = br.ReadInt32(), srcY = br.ReadInt32() };
                }
            }
        }

        public class Frame
        {
            public int timing;
            public Guid se;
            public FlashDef screenFlash;
            public FlashDef targetFlash;
            // Kept in ascending index order.
            public List<NodeDef> nodes = new List<NodeDef>();

            public NodeDef getNode(byte index, bool create)
            {
                var node = nodes.FirstOrDefault(x => x.index == index);
                if (node == null && create)
                {
                    node = new NodeDef { index = index };
                    setNode(node);
                }
                return node;
            }

            // Replaces the node with the same index, or inserts it in index order.
            public void setNode(NodeDef node)
            {
                removeNode(node.index);
                int at = nodes.FindIndex(x => x.index > node.index);
                nodes.Insert(at < 0 ? nodes.Count : at, node);
            }

            public void removeNode(byte index)
            {
                nodes.RemoveAll(x => x.index == index);
            }

            public bool isEmpty()
            {
                return se == Guid.Empty && screenFlash == null && targetFlash == null && nodes.All(x => x.isEmpty());
            }

            internal void save(BinaryWriter bw)
            {
                bw.Write(timing);
                bw.Write(se.ToByteArray());
                bw.Write(screenFlash != null);
                screenFlash?.save(bw);
                bw.Write(targetFlash != null);
                targetFlash?.save(bw);
                // Empty nodes (left by getNode(i, true) lookups) are not saved, so they change
                // neither undo snapshots nor the Apply compare.
                var saved = nodes.Where(x => !x.isEmpty()).ToList();
                bw.Write(saved.Count);
                foreach (var node in saved)
                {
                    node.save(bw);
                }
            }

            internal void load(BinaryReader br)
            {
                timing = br.ReadInt32();
                se = Util.readGuid(br);
                screenFlash = br.ReadBoolean() ? new FlashDef() : null;
                screenFlash?.load(br);
                targetFlash = br.ReadBoolean() ? new FlashDef() : null;
                targetFlash?.load(br);
                nodes = new List<NodeDef>();
                for (int i = br.ReadInt32(); i > 0; i--)
                {
                    var node = new NodeDef();
                    node.load(br);
                    nodes.Add(node);
                }
            }
        }

        public class LayerSettings
        {
            public enum LayerType
            {
                IMAGE,  // normal layer
                MASK,   // masks the layers below it, down to the next mask
                Screen, // acts on the screen (colour inversion)
            }

            // Three groups of bits; the first member of each group is 0.
            [Flags]
            public enum LayerState
            {
                VISIBLE_VALID = 0,
                NEED_NULL_IMAGE = 1,
                VISIBLE_NONE = 2,
                LOCK_NONE = 0,
                LOCK_ON = 4,
                MASK_NONE = 0,
                MASK_IN_VALID = 8,
            }

            public LayerType type = LayerType.IMAGE;
            public LayerState state;
            // null or empty = default name.
            public string name;
        }

        const int MAX_TIMING = 35999;

        public List<Guid> graphics = new List<Guid>();
        public List<Frame> timeline = new List<Frame>();
        public List<LayerSettings> layers = new List<LayerSettings>();
        public int nodeNum = 1;
        public OrigPos origPos;

        // Frame i; with create, frames are appended (one timing apart) until i exists.
        public Frame getFrame(int index, bool create)
        {
            if (index < 0)
            {
                return null;
            }
            while (create && timeline.Count <= index)
            {
                timeline.Add(new Frame { timing = timeline.Count == 0 ? 0 : timeline.Last().timing + 1 });
            }
            return index < timeline.Count ? timeline[index] : null;
        }

        public Frame getFrameByTiming(int timing, bool create)
        {
            var frame = timeline.FirstOrDefault(x => x.timing == timing);
            if (frame == null && create)
            {
                frame = insertFrame(timing);
            }
            return frame;
        }

        Frame insertFrame(int timing)
        {
            var frame = new Frame { timing = timing };
            int at = timeline.FindIndex(x => x.timing > timing);
            timeline.Insert(at < 0 ? timeline.Count : at, frame);
            return frame;
        }

        // Moves frame i (and every later frame with it) to start at timing. With create and
        // i == Count, registers a new frame at timing in sorted position instead.
        public bool setTiming(int index, int timing, bool create)
        {
            if (create && index == timeline.Count)
            {
                if (timing < 0 || timing > MAX_TIMING || timeline.Any(x => x.timing == timing))
                {
                    return false;
                }
                insertFrame(timing);
                return true;
            }
            if (index < 0 || index >= timeline.Count || (index > 0 && timing <= timeline[index - 1].timing))
            {
                return false;
            }
            return shiftFrom(index, timing - timeline[index].timing);
        }

        // Sets the gap from frame i to the next one by moving all later frames.
        public bool setFrame(int index, int duration)
        {
            if (index < 0 || index + 1 >= timeline.Count || duration < 1)
            {
                return false;
            }
            return shiftFrom(index + 1, timeline[index].timing + duration - timeline[index + 1].timing);
        }

        bool shiftFrom(int index, int delta)
        {
            if (timeline[index].timing + delta < 0 || timeline.Last().timing + delta > MAX_TIMING)
            {
                return false;
            }
            for (int i = index; i < timeline.Count; i++)
            {
                timeline[i].timing += delta;
            }
            return true;
        }

        // The stored settings of layer i (0 <= i < nodeNum), extending layers as needed.
        public LayerSettings getLayerInfo(int index)
        {
            if (index < 0 || index >= Math.Max(nodeNum, layers.Count))
            {
                return null;
            }
            while (layers.Count <= index)
            {
                layers.Add(new LayerSettings());
            }
            return layers[index];
        }

        public void setLayerInfo(int index, LayerSettings info)
        {
            if (getLayerInfo(index) != null)
            {
                layers[index] = info;
            }
        }

        public string getLayerName(int index)
        {
            return getLayerInfo(index)?.name;
        }

        public void setLayerName(int index, string name)
        {
            var info = getLayerInfo(index);
            if (info != null)
            {
                info.name = name;
            }
        }

        // True when no frame has content on the layer.
        public bool isEmpty(int layer)
        {
            return timeline.All(f => f.nodes.All(n => n.index != layer || n.isEmpty()));
        }

        bool isMask(int index)
        {
            return index < layers.Count && layers[index].type == LayerSettings.LayerType.MASK;
        }

        // The mask layer covering layer i: the nearest mask above it (-1 = none).
        int coveringMask(int index)
        {
            if (isMask(index))
            {
                return -1;
            }
            for (int i = index + 1; i < nodeNum; i++)
            {
                if (isMask(i))
                {
                    return i;
                }
            }
            return -1;
        }

        public bool GetMaskAvailable(int index)
        {
            return coveringMask(index) >= 0;
        }

        // Ordinal (from the bottom) of the mask layer i is, or of the mask covering it.
        public int GetMaskNumber(int index)
        {
            int mask = isMask(index) ? index : coveringMask(index);
            int n = 0;
            for (int i = 0; i < mask; i++)
            {
                if (isMask(i))
                {
                    n++;
                }
            }
            return n;
        }

        public override void save(BinaryWriter bw)
        {
            base.save(bw);
            bw.Write(graphics.Count);
            foreach (var g in graphics)
            {
                bw.Write(g.ToByteArray());
            }
            bw.Write(nodeNum);
            bw.Write((int)origPos);
            // Exactly nodeNum layer entries, so layers extended by getLayerInfo save the same.
            for (int i = 0; i < nodeNum; i++)
            {
                var info = i < layers.Count ? layers[i] : new LayerSettings();
                bw.Write((int)info.type);
                bw.Write((int)info.state);
                bw.Write(info.name ?? "");
            }
            bw.Write(timeline.Count);
            foreach (var frame in timeline)
            {
                frame.save(bw);
            }
        }

        // Replaces the whole contents in the same lists (undo reloads into the same instance).
        public override void load(BinaryReader br)
        {
            base.load(br);
            graphics.Clear();
            for (int i = br.ReadInt32(); i > 0; i--)
            {
                graphics.Add(Util.readGuid(br));
            }
            nodeNum = br.ReadInt32();
            origPos = (OrigPos)br.ReadInt32();
            layers.Clear();
            for (int i = 0; i < nodeNum; i++)
            {
                layers.Add(new LayerSettings { type = (LayerSettings.LayerType)br.ReadInt32(), state = (LayerSettings.LayerState)br.ReadInt32(), name = br.ReadString() });
            }
            timeline.Clear();
            for (int i = br.ReadInt32(); i > 0; i--)
            {
                var frame = new Frame();
                frame.load(br);
                timeline.Add(frame);
            }
        }

        // One line per frame and layer: timing, layer, layer name, colour, position, scale,
        // angle, texture name, cell and sound name; a value not set on that frame is left blank, an
        // unnamed layer gets its default name.
        public string saveToCsv(Catalog catalog)
        {
            var sb = new StringBuilder("timing,layer,name,r,g,b,a,invert,x,y,z,scaleX,scaleY,angle,texture,cellX,cellY,se\r\n");
            foreach (var frame in timeline)
            {
                string se = frame.se == Guid.Empty ? "" : catalog.getItemFromGuid(frame.se)?.name ?? frame.se.ToString();
                for (byte i = 0; i < nodeNum; i++)
                {
                    var n = frame.getNode(i, false);
                    var c = n?.color;
                    var p = n?.pos;
                    var s = n?.scale;
                    var cell = n?.cell;
                    Guid tex = n?.GetGraphicsGuid(this) ?? Guid.Empty;
                    string texName = tex == Guid.Empty ? "" : catalog.getItemFromGuid(tex)?.name ?? tex.ToString();
                    string layerName = getLayerName(i);
                    if (string.IsNullOrEmpty(layerName))
                    {
                        layerName = (isMask(i) ? "Mask " : "Layer ") + (i + 1);
                    }
                    var values = new object[]
                    {
                        frame.timing, i, layerName, c?.r, c?.g, c?.b, c?.a, c?.invert, p?.x, p?.y, p?.z,
                        s?.x, s?.y, n?.rotate?.angle, texName, cell?.srcX, cell?.srcY, se,
                    };
                    sb.Append(string.Join(",", values.Select(csv))).Append("\r\n");
                }
            }
            return sb.ToString();
        }

        static string csv(object value)
        {
            string s = value?.ToString() ?? "";
            return s.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? s : "\"" + s.Replace("\"", "\"\"") + "\"";
        }

        public override void CheckRecourceConsistency(Catalog catalog)
        {
            foreach (var frame in timeline)
            {
                if (frame.se != Guid.Empty && !catalog.isExistItem(frame.se))
                {
                    frame.se = Guid.Empty;
                }
                foreach (var node in frame.nodes.Where(x => x.cell != null))
                {
                    Guid g = node.GetGraphicsGuid(this);
                    if (g != Guid.Empty && !catalog.isExistItem(g))
                    {
                        node.cell.graphicIndex = -1;
                    }
                }
            }
        }

        // The cell shown by the first node that has a graphic, cut from its texture.
        protected internal override Image makeThumbnail()
        {
            foreach (var node in timeline.SelectMany(f => f.nodes))
            {
                var texture = Catalog.sInstance?.getItemFromGuid(node.GetGraphicsGuid(this)) as Texture;
                if (texture == null)
                {
                    continue;
                }
                using (var image = Util.createImageWithoutLockFile(texture.path))
                {
                    if (image == null)
                    {
                        return null;
                    }
                    var rect = texture.getCellRect(image.Size, node.cell.srcX, node.cell.srcY);
                    if (rect.Width <= 0 || rect.Height <= 0)
                    {
                        return null;
                    }
                    var result = new Bitmap(rect.Width, rect.Height);
                    using (var g = Graphics.FromImage(result))
                    {
                        g.DrawImage(image, new Rectangle(Point.Empty, rect.Size), rect, GraphicsUnit.Pixel);
                    }
                    return result;
                }
            }
            return null;
        }
    }
}
