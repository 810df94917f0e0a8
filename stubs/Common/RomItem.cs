// Stand-in for the host editor's catalog entries (Yukar.Common.Rom: RomItem, RomCategory, Folder),
// which can't be had here: identity, binary save/load, thumbnail jobs and folder trees.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;

namespace Yukar.Common.Rom
{
    public enum RomCategory
    {
    }

    public class RomItem
    {
        public enum ThumbnailStatusType
        {
            None,
            Doing,
            Success,
            Fail,
        }

        public Guid guId = Guid.NewGuid();
        public string name = "";
        public Folder Parent;
        // The last thumbnail built by getThumbnail (null until one succeeds).
        public Image thumbnail;
        volatile ThumbnailStatusType mThumbnailStatus;

        public virtual string Name => name;

        public ThumbnailStatusType ThumbnailStatus => mThumbnailStatus;

        public virtual void save(BinaryWriter bw)
        {
            bw.Write(guId.ToByteArray());
            bw.Write(name ?? "");
        }

        public virtual void load(BinaryReader br)
        {
            guId = Util.readGuid(br);
            name = br.ReadString();
        }

        // Drops references to items the catalog no longer has.
        public virtual void CheckRecourceConsistency(Catalog catalog)
        {
        }

        // Queues a job that builds the thumbnail and sets ThumbnailStatus to Success or Fail,
        // then calls onDone. Returns the thumbnail built before, if any.
        public Image getThumbnail(Action onDone, out bool isQueueing)
        {
            mThumbnailStatus = ThumbnailStatusType.Doing;
            isQueueing = ThreadPool.QueueUserWorkItem(_ =>
            {
                Image image = null;
                try
                {
                    image = makeThumbnail();
                }
                catch (Exception ex)
                {
                    Logger.Put("thumbnail of " + name + ": " + ex.Message);
                }
                if (image != null)
                {
                    thumbnail = image;
                }
                mThumbnailStatus = image != null ? ThumbnailStatusType.Success : ThumbnailStatusType.Fail;
                onDone?.Invoke();
            });
            return thumbnail;
        }

        // Builds a new thumbnail image, or null when there is nothing to show.
        protected internal virtual Image makeThumbnail()
        {
            return null;
        }
    }

    public class Folder : RomItem
    {
        public int Signature;
        public List<RomItem> Childs = new List<RomItem>();
        List<Guid> childIds = new List<Guid>();

        public void AddChild(RomItem child, bool inSort)
        {
            Childs.Add(child);
            UpdateChildIds();
        }

        // Brings the parent links (and saved child order) in line with Childs.
        public void UpdateChildIds()
        {
            childIds.Clear();
            foreach (var child in Childs)
            {
                child.Parent = this;
                childIds.Add(child.guId);
            }
        }

        public override void save(BinaryWriter bw)
        {
            base.save(bw);
            bw.Write(Signature);
            bw.Write(Childs.Count);
            foreach (var child in Childs)
            {
                bw.Write(child.guId.ToByteArray());
            }
        }

        public override void load(BinaryReader br)
        {
            base.load(br);
            Signature = br.ReadInt32();
            childIds = new List<Guid>();
            for (int i = br.ReadInt32(); i > 0; i--)
            {
                childIds.Add(Util.readGuid(br));
            }
            resolveChilds(Catalog.sInstance);
        }

        // Rebuilds Childs from the loaded child guids; guids not in the catalog are left out.
        internal void resolveChilds(Catalog catalog)
        {
            Childs.Clear();
            foreach (var id in childIds)
            {
                var child = catalog?.getItemFromGuid(id);
                if (child != null)
                {
                    Childs.Add(child);
                    child.Parent = this;
                }
            }
        }
    }
}
