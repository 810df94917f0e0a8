// Stand-in for the host's thumbnail list (SBControl.SBThumbnailListView), which can't be had here:
// a large-icon ListView that asks GetThumbnailImage for each item still without an image, again
// every tick until the handler has one, and puts it into LargeImageList for that item.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SBControl
{
    public class SBThumbnailListViewItem : ListViewItem
    {
        public SBThumbnailListViewItem(string text) : base(text)
        {
        }
    }

    public delegate void SBThumbnailListViewGetThumbnailImageEventHandler(object sender, SBThumbnailListViewGetThumbnailEventArgs e);

    public class SBThumbnailListViewGetThumbnailEventArgs : EventArgs
    {
        public SBThumbnailListViewGetThumbnailEventArgs(ListViewItem item)
        {
            Item = item;
        }

        public ListViewItem Item { get; }
        /// <summary>Set by the handler; null = not ready yet.</summary>
        public Image ThumbnailImage { get; set; }
    }

    public class SBThumbnailListView : ListView, ISupportInitialize
    {
        readonly Timer timer = new Timer { Interval = 250 };
        int keySerial;

        public event SBThumbnailListViewGetThumbnailImageEventHandler GetThumbnailImage;

        public SBThumbnailListView()
        {
            View = View.LargeIcon;
            timer.Tick += (s, e) => RequestThumbnails();
            timer.Start();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        void RequestThumbnails()
        {
            var images = LargeImageList;
            if (!IsHandleCreated || !Visible || images == null || GetThumbnailImage == null)
                return;
            foreach (ListViewItem item in Items)
            {
                if (item.ImageIndex >= 0 || !string.IsNullOrEmpty(item.ImageKey))
                    continue;
                var e = new SBThumbnailListViewGetThumbnailEventArgs(item);
                GetThumbnailImage(this, e);
                if (e.ThumbnailImage == null)
                    continue;
                string key = "thumb" + (++keySerial);
                images.Images.Add(key, e.ThumbnailImage);
                item.ImageKey = key;
            }
            // Drops the images of items that are gone.
            if (images.Images.Count > Items.Count + 32)
            {
                var used = Items.Cast<ListViewItem>().Select(i => i.ImageKey).ToList();
                foreach (var key in images.Images.Keys.Cast<string>().Where(k => k.StartsWith("thumb") && !used.Contains(k)).ToList())
                    images.Images.RemoveByKey(key);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
