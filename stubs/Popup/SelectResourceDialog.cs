// Stand-in for the host editor's resource picker (Yukar.Tool.Popup.SelectResourceDialog,
// SoundSelecter), which can't be had here: a modal list of the catalog's items of one type.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Yukar.Common;
using Yukar.Common.Resource;
using Yukar.Common.Rom;

namespace Yukar.Tool.Popup
{
    public class SoundSelecter
    {
        public enum ListType
        {
            ResourceLibraryAndSystemSe,
        }
    }

    public class SelectResourceDialog : Form
    {
        // A list entry; rom null = the "empty" entry.
        class Entry
        {
            public RomItem rom;
            public string text;
            public override string ToString() => text;
        }

        readonly ListBox list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        Guid selectedGuid = Guid.Empty;
        string emptyName;
        Type itemType = typeof(RomItem);

        // The first chosen item (null = nothing or the empty entry).
        public RomItem selectRom { get; private set; }
        // Every chosen item.
        public List<RomItem> totalNewList = new List<RomItem>();
        // Resources imported while the dialog was open.
        public List<object> addList = new List<object>();
        bool offerNew;
        // Imports a texture or sound file; shown for those types.
        readonly Button import;

        public SelectResourceDialog()
        {
            Text = "Select";
            ClientSize = new Size(320, 400);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            import = new Button { Text = "Import...", Dock = DockStyle.Left };
            import.Click += (s, e) =>
            {
                using (var dlg = new OpenFileDialog())
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                        importFile(dlg.FileName);
            };
            var bottom = new Panel { Dock = DockStyle.Bottom, Height = 36, Padding = new Padding(6) };
            bottom.Controls.AddRange(new Control[] { import, ok, cancel });
            Controls.Add(list);
            Controls.Add(bottom);
            AcceptButton = ok;
            CancelButton = cancel;
            list.DoubleClick += (s, e) => { if (list.SelectedItem != null) DialogResult = DialogResult.OK; };
            FormClosing += (s, e) =>
            {
                if (DialogResult != DialogResult.OK)
                    return;
                totalNewList.AddRange(list.SelectedItems.Cast<Entry>().Where(x => x.rom != null).Select(x => x.rom));
                selectRom = totalNewList.FirstOrDefault();
            };
        }

        // Every catalog resource is a 2D image here.
        public void Set2DImageOnly(bool inOnly)
        {
        }

        public void setSelected(Guid guid)
        {
            selectedGuid = guid;
        }

        // Selection is shown by the list highlight; there is no image preview here.
        public void setSelectedImage()
        {
        }

        public void setEmptyName(string name)
        {
            emptyName = name;
        }

        // Chooses the item type. inMultiSelect allows picking several; inOfferNew adds a "(new)"
        // entry. The other flags pick host library sources that don't exist here.
        public void setType(Type type, bool inFlag1, bool inMultiSelect, bool inOfferNew, bool inFlag4, bool inFlag5, bool inFlag6)
        {
            itemType = type;
            offerNew = inOfferNew;
            list.SelectionMode = inMultiSelect ? SelectionMode.MultiExtended : SelectionMode.One;
        }

        // Lists the catalog's items of the type, after the empty entry if one is named. The "(new)"
        // entry is a set with an empty guid for sets, else an item of no resource type (a blank
        // motion for the tool). Sprite sets already in a folder are left out.
        protected override void OnLoad(EventArgs e)
        {
            if (emptyName != null)
                list.Items.Add(new Entry { text = emptyName });
            import.Visible = itemType == typeof(Texture) || itemType == typeof(SoundResource);
            if (offerNew)
                list.Items.Add(new Entry { rom = itemType == typeof(NSpriteSet) ? new NSpriteSet { guId = Guid.Empty } : new RomItem { guId = Guid.Empty }, text = "(new)" });
            foreach (var rom in CatalogManager.getSelf().catalog.getFilteredItemList(itemType))
            {
                if (rom.Parent == null || !(rom is NSpriteSet))
                    list.Items.Add(new Entry { rom = rom, text = rom.Name });
            }
            for (int i = 0; i < list.Items.Count; i++)
            {
                if ((((Entry)list.Items[i]).rom?.guId ?? Guid.Empty) == selectedGuid)
                {
                    list.SetSelected(i, true);
                    break;
                }
            }
            base.OnLoad(e);
        }

        // Adds a texture or sound made from the file to the project and selects it.
        public void importFile(string path)
        {
            var catalog = CatalogManager.getSelf().catalog;
            ResourceItem rom = itemType == typeof(SoundResource) ? new SoundResource { path = path } : (ResourceItem)new Texture { path = path };
            rom.name = System.IO.Path.GetFileNameWithoutExtension(path);
            catalog.addItem(rom, Catalog.OVERWRITE_RULES.ID);
            catalog.getRootFolderFromSignature(Catalog.getSignatureFromType(rom.GetType())).AddChild(rom, false);
            addList.Add(rom);
            list.SetSelected(list.Items.Add(new Entry { rom = rom, text = rom.Name }), true);
        }

        // Picks a sound (or none); true on OK with the chosen guid.
        public static bool OpenSoundPicker(IWin32Window owner, SoundSelecter.ListType type, ref Guid guid)
        {
            using (var dlg = new SelectResourceDialog())
            {
                dlg.Text = "Sound";
                dlg.setEmptyName("(none)");
                dlg.setSelected(guid);
                dlg.setType(typeof(SoundResource), false, false, false, false, false, false);
                if (dlg.ShowDialog(owner) != DialogResult.OK)
                    return false;
                guid = dlg.selectRom?.guId ?? Guid.Empty;
                return true;
            }
        }
    }
}
