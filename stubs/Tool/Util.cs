// Stand-in for the host editor's tool helpers (Yukar.Tool.Util), which can't be had here: naming,
// backups, thumbnails, confirmations and combo tables shared by the resource tools.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using SBControl;
using Yukar.Common;
using Yukar.Common.Resource;
using Yukar.Common.Rom;
using Yukar.Tool.Popup;

namespace Yukar.Tool
{
    public static class Util
    {
        public const decimal MINIMUM_PREVIEW_SCALE = 0.25m;
        public const decimal MAXIMUM_PREVIEW_SCALE = 8m;

        public static readonly Color ReadOnlyColor = Color.FromArgb(128, 128, 128);

        // Item 0 means "no change".
        public static readonly string EasingMethodNames = string.Join(Global.SEPARATOR_ITEM.ToString(),
            "None", "Linear", "EaseIn", "EaseOut", "EaseInOut");

        static readonly Dictionary<RomItem, Tuple<Image, Bitmap>> thumbnails = new Dictionary<RomItem, Tuple<Image, Bitmap>>();
        static Bitmap loadingThumbnail;

        // The example host always edits a user project, never the host's own resources.
        public static bool IsSystemProject()
        {
            return false;
        }

        // Adds the (Name, Id) row of a catalog item unless the table has it already.
        public static void AddDataTable(Catalog catalog, DataTable table, Guid guid)
        {
            if (table.Rows.Cast<DataRow>().Any(r => r[1] is Guid g && g == guid))
                return;
            var item = catalog.getItemFromGuid(guid);
            if (item != null)
                table.Rows.Add(item.name, guid);
        }

        // Saves the items, then the folders that hold them (so a restore puts them back in place).
        public static void SaveRomItems(Stream stream, RomItem[] items, bool inIncludeChildren)
        {
            var list = new List<RomItem>(items);
            list.AddRange(items.Select(x => x.Parent).Where(x => x != null && !list.Contains(x)).Distinct());
            CatalogManager.getSelf().catalog.save(list, stream);
        }

        // Puts the items saved in the backup back into the catalog (the backed-up instances, at
        // their old positions, the dictionary keys) and deletes the items of excludeTypes that the
        // backup lacks, that is, items added since.
        public static void restoreBackup(MemoryStream backup, Dictionary<int, RomItem> backupDic, Catalog catalog, Type[] excludeTypes, bool inRefresh)
        {
            var list = catalog.getFullList();
            foreach (var rom in backupDic.Values.Where(x => !list.Contains(x)))
                catalog.addItem(rom, Catalog.OVERWRITE_RULES.ID);
            backup.Seek(0, SeekOrigin.Begin);
            catalog.load(backup, Catalog.OVERWRITE_RULES.OR_BACKUP_MODIFIED);
            var kept = new HashSet<Guid>(backupDic.Values.Select(x => x.guId));
            var added = list.Where(x => !kept.Contains(x.guId) && excludeTypes.Any(t => t.IsInstanceOfType(x))).ToList();
            foreach (var rom in added)
            {
                catalog.deleteItem(rom, new Dictionary<string, int>(), false);
                DeleteThumbnail(rom);
            }
            foreach (var pair in backupDic.OrderBy(x => x.Key))
            {
                list.Remove(pair.Value);
                list.Insert(Math.Min(Math.Max(pair.Key, 0), list.Count), pair.Value);
            }
        }

        // Keeps the name if no item in the list has it, else numbers it: "name (2)", "name (3)"...
        public static string CreateNewName(List<RomItem> list, string name)
        {
            var names = new HashSet<string>(list.Where(x => x != null).Select(x => x.name));
            if (!names.Contains(name))
                return name;
            var m = Regex.Match(name, @"^(.*) \((\d+)\)$");
            string stem = m.Success ? m.Groups[1].Value : name;
            for (int i = 2; ; i++)
            {
                string candidate = stem + " (" + i + ")";
                if (!names.Contains(candidate))
                    return candidate;
            }
        }

        // A name no other item of the same type in the catalog has.
        public static string getUniqueName(Catalog catalog, RomItem rom)
        {
            var list = catalog.getFilteredItemList(rom.GetType());
            list.Remove(rom);
            return CreateNewName(list, rom.name);
        }

        public static DialogResult ShowDeleteConfirmMessageBox(IWin32Window owner, string text, string caption, List<RomItem> users, string inNote = null)
        {
            string message = text + Environment.NewLine + Environment.NewLine
                + string.Join(Environment.NewLine, users.Select(x => "  " + x.Name));
            if (inNote != null)
                message += Environment.NewLine + Environment.NewLine + inNote;
            return MessageBox.Show(owner, message, caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
        }

        // Shows a progress window once the work has run for half a second, and updates it.
        public static void processRefreshList(ref ProgressWindow window, Form owner, ProgressWindow.ProgressSituation situation,
            long startTicks, string text, int index, int count)
        {
            if (window == null)
            {
                if (DateTime.Now.Ticks - startTicks < TimeSpan.TicksPerMillisecond * 500)
                    return;
                window = new ProgressWindow(situation);
                window.Show(owner);
            }
            window.setProgress(text, index, count);
        }

        public static void closeProgress(ref ProgressWindow window)
        {
            window?.Close();
            window?.Dispose();
            window = null;
        }

        public static void CopyRomItem(Form owner, short signature, List<RomItem> items)
        {
            // Sets carry their motions' sprites so a paste can rebuild them.
            var locale = new List<RomItem>();
            var catalog = CatalogManager.getSelf().catalog;
            foreach (var set in items.OfType<NSpriteSet>())
            {
                foreach (var motion in set.motions)
                {
                    var sprite = motion.sprite.getResource(catalog);
                    if (sprite != null && !locale.Contains(sprite))
                        locale.Add(sprite);
                }
            }
            CopyInfo.write(signature, items, locale);
        }

        public static void InvalidateSelectedListItem(SBThumbnailListView view)
        {
            foreach (ListViewItem item in view.SelectedItems)
                view.Invalidate(item.Bounds);
        }

        public static void InvalidateSelectedListItem(SBThumbnailListView view, KeyEventArgs e)
        {
            InvalidateSelectedListItem(view);
        }

        public static void DeleteThumbnail(RomItem rom)
        {
            lock (thumbnails)
            {
                thumbnails.Remove(rom);
                rom.thumbnail = null;
            }
        }

        public static Image GetThumbnail(RomItem rom, Size size)
        {
            return CreateThumbnail(rom, size);
        }

        // The rom's built thumbnail fitted into the size; null until the rom has one. Old bitmaps
        // are left to the collector, as list views may still hold them.
        public static Bitmap CreateThumbnail(RomItem rom, Size size)
        {
            lock (thumbnails)
            {
                var source = rom.thumbnail;
                if (source == null)
                    return null;
                if (thumbnails.TryGetValue(rom, out var entry) && entry.Item1 == source && entry.Item2.Size == size)
                    return entry.Item2;
                var bitmap = new Bitmap(size.Width, size.Height);
                float scale = Math.Min((float)size.Width / source.Width, (float)size.Height / source.Height);
                float w = source.Width * scale, h = source.Height * scale;
                using (var g = Graphics.FromImage(bitmap))
                    g.DrawImage(source, (size.Width - w) / 2, (size.Height - h) / 2, w, h);
                thumbnails[rom] = Tuple.Create(source, bitmap);
                return bitmap;
            }
        }

        public static Image GetLoadingThumbnail()
        {
            if (loadingThumbnail == null)
            {
                loadingThumbnail = new Bitmap(32, 32);
                using (var g = Graphics.FromImage(loadingThumbnail))
                using (var pen = new Pen(Color.Gray))
                {
                    g.DrawRectangle(pen, 2, 2, 27, 27);
                    for (int i = 0; i < 3; i++)
                        g.FillEllipse(Brushes.Gray, 8 + i * 6, 14, 4, 4);
                }
            }
            return loadingThumbnail;
        }
    }
}
