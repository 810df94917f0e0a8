// Stand-in for the host editor's edit panel framework (Yukar.Tool: EditPanel, IEditPanelOwner,
// NSpriteSetEditPanel, CatalogManager, FormUtil, Global), which can't be had here: the panel base
// the plug-in's editor derives from, the owner it reports to, and the shared project state.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Yukar.Common;
using Yukar.Common.Resource;
using Yukar.Common.Rom;

namespace Yukar.Tool
{
    public interface IEditPanelOwner
    {
        void setTabName(EditPanel panel, string name);
        void refresh();
        void setToModified();
    }

    // Base of the resource editors shown in a tool window; reports edits and titles to its owner.
    public class EditPanel : UserControl
    {
        IEditPanelOwner panelOwner;

        // The flags choose host features (tabs, read-only frames) that no caller here uses.
        public EditPanel(bool inFlag1, bool inFlag2, bool inFlag3)
        {
        }

        public void setOwner(IEditPanelOwner inOwner)
        {
            panelOwner = inOwner;
        }

        public virtual void setTabName(string name)
        {
            panelOwner?.setTabName(this, name);
        }

        public void setToModified()
        {
            panelOwner?.setToModified();
        }

        public virtual void onActive()
        {
        }

        public virtual void onClose()
        {
        }

        public virtual void reflectFromRom()
        {
        }

        // Panels here edit their rom directly, so nothing is left to write back; what stays is
        // telling the owner the rom was edited (its Apply button follows).
        public void reflectToRom()
        {
            setToModified();
        }

        // Sets the roms shown; the plug-in only clears them (null) before hiding the panel.
        public void setRoms(List<RomItem> inRoms)
        {
        }
    }

    // The host's sprite set editor; the plug-in only reads its preview settings.
    public class NSpriteSetEditPanel : EditPanel
    {
        public class EditSettings
        {
            public NSprite CurrentRom { get; set; }
            public float PreviewScale { get; set; }
            public Texture BackgroundTexture { get; set; }
            public Texture TargetTexture { get; set; }
            public bool ScreenMarkerEnabled { get; set; }
            public bool LayerMarkerEnabled { get; set; }
            public bool TargetEnabled { get; set; }
            public bool BackgroundEnabled { get; set; }
            public bool Loop { get; set; }
        }

        public EditSettings editSettings = new EditSettings();

        public NSpriteSetEditPanel() : base(false, false, false)
        {
        }
    }

    // The open project: its catalog and directory. The host program sets both.
    public class CatalogManager
    {
        static readonly CatalogManager self = new CatalogManager();
        Catalog mCatalog;

        public string projectDir = "";

        // Defaults to the catalog made last.
        public Catalog catalog
        {
            get { return mCatalog ?? Catalog.sInstance; }
            set { mCatalog = value; }
        }

        public static CatalogManager getSelf()
        {
            return self;
        }

        public static bool isSystemResource(ResourceItem inItem)
        {
            return inItem != null && inItem.isSystem;
        }
    }

    public class FormUtil
    {
        // The flag asks the host to remember the window size, which is not kept here.
        public void initialize(Form inForm, FormStartPosition inPosition, bool inRememberSize)
        {
            inForm.StartPosition = inPosition;
        }

        public static void CollectSpecifiedTypeControl(Type inType, Control inParent, List<Control> outList)
        {
            foreach (Control c in inParent.Controls)
            {
                if (inType.IsInstanceOfType(c))
                    outList.Add(c);
                CollectSpecifiedTypeControl(inType, c, outList);
            }
        }
    }

    public static class Global
    {
        // Separates the items of list-like resource strings.
        public const char SEPARATOR_ITEM = ',';
    }
}
