// Stand-in for the host editor's plug-in base class (Yukar.Common.Plugin.PluginDef), which can't
// be had here: what the host asks of a plug-in, and the catalog the host hands to it.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Yukar.Common.Plugin
{
    public abstract class PluginDef
    {
        public enum PluginType
        {
            ResourceTool,
        }

        Catalog mCatalog;

        // Set by the host; until then the catalog made last.
        public Catalog catalog
        {
            get { return mCatalog ?? Catalog.sInstance; }
            set { mCatalog = value; }
        }

        public virtual PluginType GetPluginType()
        {
            return PluginType.ResourceTool;
        }

        public virtual string GetName()
        {
            return GetType().Name;
        }

        public virtual string GetDescription()
        {
            return "";
        }

        public virtual DialogResult ShowDialog(IWin32Window parent)
        {
            return DialogResult.Cancel;
        }

        public virtual Image GetIcon()
        {
            return null;
        }

        public virtual Type GetRelativeType()
        {
            return null;
        }
    }
}
