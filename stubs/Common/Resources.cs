// Stand-in for the host editor's resource entries (Yukar.Common.Resource: ResourceItem, NSpriteSet,
// Texture, SoundResource), which can't be had here: their data, binary save/load and thumbnails.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Yukar.Common.Rom;

namespace Yukar.Common.Resource
{
    public class ResourceItem : RomItem
    {
        public Guid dlcGuid;
        // Built-in item of the host (set by the host program); not saved, so copies are not.
        public bool isSystem;

        public override void save(BinaryWriter bw)
        {
            base.save(bw);
            bw.Write(dlcGuid.ToByteArray());
        }

        public override void load(BinaryReader br)
        {
            base.load(br);
            dlcGuid = Util.readGuid(br);
        }
    }

    public class NSpriteSet : ResourceItem
    {
        // Reference to a motion's sprite by guid, resolved through a catalog.
        public class SpriteRef
        {
            public Guid guid { get; private set; }

            public Guid getGuid()
            {
                return guid;
            }

            public void setGuid(Guid inGuid)
            {
                guid = inGuid;
            }

            // null = the catalog made last.
            public ResourceItem getResource(Catalog catalog)
            {
                return (catalog ?? Catalog.sInstance)?.getItemFromGuid(guid) as ResourceItem;
            }

            public void setResource(ResourceItem item)
            {
                guid = item?.guId ?? Guid.Empty;
            }
        }

        public class Motion
        {
            public string name = "";
            public SpriteRef sprite = new SpriteRef();
        }

        public List<Motion> motions = new List<Motion>();
        public string tags = "";

        public override void save(BinaryWriter bw)
        {
            base.save(bw);
            bw.Write(tags ?? "");
            bw.Write(motions.Count);
            foreach (var motion in motions)
            {
                bw.Write(motion.name ?? "");
                bw.Write(motion.sprite.guid.ToByteArray());
            }
        }

        public override void load(BinaryReader br)
        {
            base.load(br);
            tags = br.ReadString();
            motions.Clear();
            for (int i = br.ReadInt32(); i > 0; i--)
            {
                var motion = new Motion { name = br.ReadString() };
                motion.sprite.setGuid(Util.readGuid(br));
                motions.Add(motion);
            }
        }

        public override void CheckRecourceConsistency(Catalog catalog)
        {
            motions.RemoveAll(x => x.sprite.getResource(catalog) == null);
        }

        // The first motion's sprite.
        protected internal override Image makeThumbnail()
        {
            return motions.Count == 0 ? null : motions[0].sprite.getResource(null)?.makeThumbnail();
        }
    }

    public class Texture : ResourceItem
    {
        public enum Slice
        {
            GRID,       // hsliceParam / vsliceParam = number of cells
            FIXED,      // hsliceParam / vsliceParam = cell size in pixels
            Distribute, // one cell, the whole image
        }

        public enum Shape
        {
            Rectangle,
        }

        public string path = "";
        public Slice slice = Slice.GRID;
        public int hsliceParam = 1;
        public int vsliceParam = 1;
        public Shape shape = Shape.Rectangle;

        public override void save(BinaryWriter bw)
        {
            base.save(bw);
            bw.Write(path ?? "");
            bw.Write((int)slice);
            bw.Write(hsliceParam);
            bw.Write(vsliceParam);
            bw.Write((int)shape);
        }

        public override void load(BinaryReader br)
        {
            base.load(br);
            path = br.ReadString();
            slice = (Slice)br.ReadInt32();
            hsliceParam = br.ReadInt32();
            vsliceParam = br.ReadInt32();
            shape = (Shape)br.ReadInt32();
        }

        protected internal override Image makeThumbnail()
        {
            return Util.createImageWithoutLockFile(path);
        }

        // Area of cell (srcX, srcY) in an image of the given size, by the slice settings.
        internal Rectangle getCellRect(Size size, int srcX, int srcY)
        {
            int w = size.Width, h = size.Height;
            if (slice == Slice.GRID && hsliceParam > 0 && vsliceParam > 0)
            {
                w /= hsliceParam;
                h /= vsliceParam;
            }
            else if (slice == Slice.FIXED && hsliceParam > 0 && vsliceParam > 0)
            {
                w = hsliceParam;
                h = vsliceParam;
            }
            else
            {
                srcX = srcY = 0;
            }
            return Rectangle.Intersect(new Rectangle(srcX * w, srcY * h, w, h), new Rectangle(Point.Empty, size));
        }
    }

    public class SoundResource : ResourceItem
    {
        public string path = "";

        public override void save(BinaryWriter bw)
        {
            base.save(bw);
            bw.Write(path ?? "");
        }

        public override void load(BinaryReader br)
        {
            base.load(br);
            path = br.ReadString();
        }
    }
}
