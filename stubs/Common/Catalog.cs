// Stand-in for the host editor's catalog (Yukar.Common.Catalog), common helpers (Yukar.Common.Util)
// and log (Yukar.Common.Logger), which can't be had here: an in-memory list of rom items with one
// root folder per resource signature, and a deterministic binary save/load of item lists.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Yukar.Common.Resource;
using Yukar.Common.Rom;

namespace Yukar.Common
{
    public class Catalog
    {
        public enum OVERWRITE_RULES
        {
            ID,
            OR_BACKUP_MODIFIED,
        }

        public class GameSettings
        {
            public int screenWidth = 640;
            public int screenHeight = 480;
        }

        // The catalog made last; the plugin and the stand-ins fall back on it.
        public static Catalog sInstance;

        // Signature of each resource type; folders get their own code in saved lists.
        static readonly Dictionary<int, Type> sTypes = new Dictionary<int, Type>
        {
            { 1, typeof(Folder) },
            { 4387, typeof(Texture) },
            { 4398, typeof(NSprite) },
            { 4399, typeof(NSpriteSet) },
            { 4400, typeof(SoundResource) },
        };

        readonly List<RomItem> items = new List<RomItem>();
        readonly Dictionary<int, Folder> rootFolders = new Dictionary<int, Folder>();
        public GameSettings gameSettings = new GameSettings();

        public Catalog()
        {
            sInstance = this;
            foreach (int signature in new[] { 4387, 4398, 4399, 4400 })
            {
                getRootFolderFromSignature(signature);
            }
        }

        public static Type getTypeFromSignature(int signature)
        {
            return sTypes.TryGetValue(signature, out Type type) ? type : null;
        }

        public static int getSignatureFromType(Type type)
        {
            return sTypes.FirstOrDefault(x => x.Value == type).Key;
        }

        public GameSettings getGameSettings(bool inCurrent)
        {
            return gameSettings;
        }

        // The live list, in insertion order (root folders first).
        public List<RomItem> getFullList()
        {
            return items;
        }

        public List<RomItem> getFilteredItemList(Type type, bool includeSystem = true)
        {
            lock (items)
            {
                return items.Where(x => type.IsInstanceOfType(x) && (includeSystem || !(x is ResourceItem r && r.isSystem))).ToList();
            }
        }

        public RomItem getItemFromGuid(Guid guid, bool inIncludeDlc = false)
        {
            lock (items)
            {
                return items.FirstOrDefault(x => x.guId == guid);
            }
        }

        public bool isExistItem(Guid guid)
        {
            return getItemFromGuid(guid) != null;
        }

        public Folder getRootFolderFromSignature(int signature, bool inCreate = false)
        {
            if (!rootFolders.TryGetValue(signature, out Folder folder))
            {
                folder = new Folder { Signature = signature, name = "root" + signature };
                rootFolders.Add(signature, folder);
                addItem(folder, OVERWRITE_RULES.ID);
            }
            return folder;
        }

        // Adds the item, or replaces the item that has the same guid in place.
        public void addItem(RomItem item, OVERWRITE_RULES rule)
        {
            lock (items)
            {
                int index = items.FindIndex(x => x.guId == item.guId);
                if (index < 0)
                {
                    items.Add(item);
                }
                else
                {
                    items[index] = item;
                }
            }
        }

        // Removes the item from the catalog and from its folder. Files are not owned here, so the
        // shared used-file counts are left as they are.
        public void deleteItem(RomItem item, Dictionary<string, int> inUsedFilePathCountDic, bool inDeleteFile)
        {
            lock (items)
            {
                items.Remove(item);
            }
            item.Parent?.Childs.Remove(item);
            item.Parent = null;
        }

        // Writes the count, then per item its signature and its own save.
        public void save(List<RomItem> list, Stream stream)
        {
            var bw = new BinaryWriter(stream, Encoding.UTF8, true);
            bw.Write(list.Count);
            foreach (var item in list)
            {
                bw.Write(getSignatureFromType(item.GetType()));
                item.save(bw);
            }
            bw.Flush();
        }

        // Reads a list written by save. An item whose guid is already here is loaded into that
        // instance (open editors keep their references); others are added.
        public void load(Stream stream, OVERWRITE_RULES rule)
        {
            var br = new BinaryReader(stream, Encoding.UTF8, true);
            var folders = new List<Folder>();
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                Type type = getTypeFromSignature(br.ReadInt32());
                long pos = stream.Position;
                Guid guid = Util.readGuid(br);
                stream.Position = pos;
                RomItem item = getItemFromGuid(guid);
                if (item == null || item.GetType() != type)
                {
                    item = (RomItem)Activator.CreateInstance(type);
                    item.load(br);
                    addItem(item, rule);
                }
                else
                {
                    item.load(br);
                }
                if (item is Folder folder)
                {
                    folders.Add(folder);
                }
            }
            // Children loaded after their folder are linked now.
            foreach (var folder in folders)
            {
                folder.resolveChilds(this);
            }
        }
    }

    public static class Util
    {
        // 0 when both streams hold the same bytes, whatever their positions.
        public static int compareBinary(MemoryStream a, MemoryStream b)
        {
            byte[] x = a.ToArray(), y = b.ToArray();
            if (x.Length != y.Length)
            {
                return x.Length < y.Length ? -1 : 1;
            }
            for (int i = 0; i < x.Length; i++)
            {
                if (x[i] != y[i])
                {
                    return x[i] < y[i] ? -1 : 1;
                }
            }
            return 0;
        }

        public static Guid readGuid(BinaryReader br)
        {
            return new Guid(br.ReadBytes(16));
        }

        // Loads an image into memory so the file stays unlocked; null when it can't be read.
        // The caller disposes the result.
        public static Image createImageWithoutLockFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            try
            {
                using (var ms = new MemoryStream(File.ReadAllBytes(path)))
                using (var image = Image.FromStream(ms))
                {
                    return new Bitmap(image);
                }
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }

    public static class Logger
    {
        static readonly object sLock = new object();

        public static void Put(string message)
        {
            lock (sLock)
            {
                Console.Error.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + message);
            }
        }
    }
}
