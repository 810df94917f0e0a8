// Stand-in for the host editor's clipboard (Yukar.Tool.CopyInfo), which can't be had here: an
// in-process buffer holding copied rom items as saved bytes, so each paste gets fresh copies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Yukar.Common.Rom;

namespace Yukar.Tool
{
    public class CopyInfo : IDisposable
    {
        public enum Mode
        {
            READ,
        }

        static byte[] clipboard;
        static int clipboardSignature;

        readonly BinaryReader reader;

        public CopyInfo(Mode mode)
        {
            if (clipboard != null)
                reader = new BinaryReader(new MemoryStream(clipboard));
        }

        public static bool isMatchedCurrentTypeAndClipboard(int signature, bool inIncludeSubTypes)
        {
            return clipboard != null && clipboardSignature == signature;
        }

        // Layout: type name, project directory (UTF-8), items, "locale" items, folders; each list
        // is a count and per item its type name and saved bytes.
        internal static void write(int signature, List<RomItem> items, List<RomItem> locale)
        {
            using (var stream = new MemoryStream())
            using (var bw = new BinaryWriter(stream))
            {
                bw.Write(items.Count > 0 ? items[0].GetType().AssemblyQualifiedName : "");
                byte[] dir = Encoding.UTF8.GetBytes(CatalogManager.getSelf().projectDir ?? "");
                bw.Write(dir.Length);
                bw.Write(dir);
                writeList(bw, items);
                writeList(bw, locale);
                writeList(bw, new List<RomItem>());
                bw.Flush();
                clipboard = stream.ToArray();
                clipboardSignature = signature;
            }
        }

        static void writeList(BinaryWriter bw, List<RomItem> list)
        {
            bw.Write(list.Count);
            foreach (var item in list)
            {
                using (var stream = new MemoryStream())
                {
                    item.save(new BinaryWriter(stream));
                    bw.Write(item.GetType().AssemblyQualifiedName);
                    bw.Write((int)stream.Length);
                    bw.Write(stream.ToArray());
                }
            }
        }

        public bool read(ref Type type, ref byte[] projectDir)
        {
            try
            {
                string name = reader.ReadString();
                type = name.Length == 0 ? null : Type.GetType(name);
                projectDir = reader.ReadBytes(reader.ReadInt32());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool read(ref List<RomItem> list)
        {
            return readList(ref list);
        }

        public bool read(ref List<Folder> list)
        {
            return readList(ref list);
        }

        bool readList<T>(ref List<T> list) where T : RomItem
        {
            try
            {
                list = list ?? new List<T>();
                for (int i = reader.ReadInt32(); i > 0; i--)
                {
                    var item = (T)Activator.CreateInstance(Type.GetType(reader.ReadString(), true));
                    using (var br = new BinaryReader(new MemoryStream(reader.ReadBytes(reader.ReadInt32()))))
                        item.load(br);
                    list.Add(item);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Dispose()
        {
            reader?.Dispose();
        }
    }
}
