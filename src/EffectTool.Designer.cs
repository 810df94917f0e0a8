namespace EffectEditorPlugin
{
    partial class EffectTool
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EffectTool));
            this.splitContainer2 = new Yukar.Tool.Controls.SplitContainer();
            this.treeView_effectList = new SBControl.MultiSelectTreeView();
            this.contextMenuStrip = new SBControl.SBContextMenuStrip(this.components);
            this.ToolStripMenuItem_cut = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_copy = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_paste = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_delete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_rename = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_duplicate = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.toolStrip2 = new SBControl.SBToolStrip();
            this.toolStripButton_addSpriteSet = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_add = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_copy = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_paste = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_remove = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_importCsv = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_exportCsv = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_exportAllCsv = new System.Windows.Forms.ToolStripButton();
            this.captionBar_mapList = new SBControl.SBCaptionBar();
            this.sbListView1 = new SBControl.SBThumbnailListView();
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.sbCaptionBar_folder_preview = new SBControl.SBCaptionBar();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeView_effectList)).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.toolStrip2)).BeginInit();
            this.toolStrip2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.captionBar_mapList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbListView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbCaptionBar_folder_preview)).BeginInit();
            this.SuspendLayout();
            // 
            // maximizeButton
            // 
            resources.ApplyResources(this.maximizeButton, "maximizeButton");
            this.maximizeButton.FlatAppearance.BorderSize = 0;
            // 
            // closeButton
            // 
            this.closeButton.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.closeButton, "closeButton");
            // 
            // minimizeButton
            // 
            this.minimizeButton.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.minimizeButton, "minimizeButton");
            // 
            // splitContainer2
            // 
            this.splitContainer2.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer2.Panel1.Controls.Add(this.treeView_effectList);
            this.splitContainer2.Panel1.Controls.Add(this.toolStrip2);
            this.splitContainer2.Panel1.Controls.Add(this.captionBar_mapList);
            resources.ApplyResources(this.splitContainer2.Panel1, "splitContainer2.Panel1");
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer2.Panel2.Controls.Add(this.sbListView1);
            this.splitContainer2.Panel2.Controls.Add(this.sbCaptionBar_folder_preview);
            resources.ApplyResources(this.splitContainer2.Panel2, "splitContainer2.Panel2");
            this.splitContainer2.Tag = "EffectTool";
            // 
            // treeView_effectList
            // 
            this.treeView_effectList.BackColor = System.Drawing.SystemColors.Control;
            this.treeView_effectList.ContextMenuStrip = this.contextMenuStrip;
            resources.ApplyResources(this.treeView_effectList, "treeView_effectList");
            this.treeView_effectList.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawAll;
            this.treeView_effectList.FullRowSelect = true;
            this.treeView_effectList.HideSelection = false;
            this.treeView_effectList.IgnoreNotifyOnEditListMethods = false;
            this.treeView_effectList.ImageList = this.imageList1;
            this.treeView_effectList.IncludeResultNodesParentToSearchResult = true;
            this.treeView_effectList.ItemHeight = 32;
            this.treeView_effectList.LabelEdit = true;
            this.treeView_effectList.Name = "treeView_effectList";
            this.treeView_effectList.SelectedTag = null;
            this.treeView_effectList.ShowRootLines = false;
            this.treeView_effectList.InitializeNodeId += new SBControl.SBTreeViewInitializeNodeIdEventHandler(this.treeView_effectList_InitializeNodeId);
            this.treeView_effectList.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeView_effectList_BeforeLabelEdit);
            this.treeView_effectList.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeView_effectList_AfterLabelEdit);
            this.treeView_effectList.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.treeView_effectList_DrawNode);
            this.treeView_effectList.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_effectList_AfterSelect);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItem_cut,
            this.ToolStripMenuItem_copy,
            this.ToolStripMenuItem_paste,
            this.toolStripMenuItem_delete,
            this.toolStripMenuItem_rename,
            this.toolStripMenuItem_duplicate});
            this.contextMenuStrip.Name = "contextMenuStrip_dataGrid";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // ToolStripMenuItem_cut
            // 
            this.ToolStripMenuItem_cut.Name = "ToolStripMenuItem_cut";
            resources.ApplyResources(this.ToolStripMenuItem_cut, "ToolStripMenuItem_cut");
            this.ToolStripMenuItem_cut.Click += new System.EventHandler(this.ToolStripMenuItem_cut_Click);
            // 
            // ToolStripMenuItem_copy
            // 
            this.ToolStripMenuItem_copy.Name = "ToolStripMenuItem_copy";
            resources.ApplyResources(this.ToolStripMenuItem_copy, "ToolStripMenuItem_copy");
            this.ToolStripMenuItem_copy.Click += new System.EventHandler(this.ToolStripMenuItem_copy_Click);
            // 
            // ToolStripMenuItem_paste
            // 
            this.ToolStripMenuItem_paste.Name = "ToolStripMenuItem_paste";
            resources.ApplyResources(this.ToolStripMenuItem_paste, "ToolStripMenuItem_paste");
            this.ToolStripMenuItem_paste.Click += new System.EventHandler(this.ToolStripMenuItem_paste_Click);
            // 
            // toolStripMenuItem_delete
            // 
            this.toolStripMenuItem_delete.Name = "toolStripMenuItem_delete";
            resources.ApplyResources(this.toolStripMenuItem_delete, "toolStripMenuItem_delete");
            this.toolStripMenuItem_delete.Click += new System.EventHandler(this.toolStripButton_remove_Click);
            // 
            // toolStripMenuItem_rename
            // 
            this.toolStripMenuItem_rename.Name = "toolStripMenuItem_rename";
            resources.ApplyResources(this.toolStripMenuItem_rename, "toolStripMenuItem_rename");
            this.toolStripMenuItem_rename.Click += new System.EventHandler(this.toolStripMenuItem_rename_Click);
            // 
            // toolStripMenuItem_duplicate
            // 
            this.toolStripMenuItem_duplicate.Name = "toolStripMenuItem_duplicate";
            resources.ApplyResources(this.toolStripMenuItem_duplicate, "toolStripMenuItem_duplicate");
            this.toolStripMenuItem_duplicate.Click += new System.EventHandler(this.toolStripMenuItem_duplicate_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(24, 24); this.imageList1.Images.AddRange(new System.Drawing.Image[] { global::EffectEditorPlugin.Properties.Resources.icon_load, global::EffectEditorPlugin.Properties.Resources.icon_load, global::EffectEditorPlugin.Properties.Resources._24_animationtool });
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "24_folderOpen.png");
            this.imageList1.Images.SetKeyName(1, "24_folderClose.png");
            this.imageList1.Images.SetKeyName(2, "28_res_sprite.png");
            // 
            // toolStrip2
            // 
            resources.ApplyResources(this.toolStrip2, "toolStrip2");
            this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip2.ImageScalingSize = new System.Drawing.Size(28, 28);
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_addSpriteSet,
            this.toolStripButton_add,
            this.toolStripButton_copy,
            this.toolStripButton_paste,
            this.toolStripButton_remove,
            this.toolStripSeparator3,
            this.toolStripButton_importCsv,
            this.toolStripButton_exportCsv,
            this.toolStripButton_exportAllCsv});
            this.toolStrip2.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolStrip2.Name = "toolStrip2";
            // 
            // toolStripButton_addSpriteSet
            // 
            resources.ApplyResources(this.toolStripButton_addSpriteSet, "toolStripButton_addSpriteSet");
            this.toolStripButton_addSpriteSet.Image = global::EffectEditorPlugin.Properties.Resources._24_plusBIG;
            this.toolStripButton_addSpriteSet.Margin = new System.Windows.Forms.Padding(1, 2, 0, 2);
            this.toolStripButton_addSpriteSet.Name = "toolStripButton_addSpriteSet";
            this.toolStripButton_addSpriteSet.Click += new System.EventHandler(this.toolStripButton_addSpriteSet_Click);
            // 
            // toolStripButton_add
            // 
            resources.ApplyResources(this.toolStripButton_add, "toolStripButton_add");
            this.toolStripButton_add.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_add.Image = global::EffectEditorPlugin.Properties.Resources._24_plusmotion;
            this.toolStripButton_add.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.toolStripButton_add.Name = "toolStripButton_add";
            this.toolStripButton_add.Click += new System.EventHandler(this.toolStripButton_add_Click);
            // 
            // toolStripButton_copy
            // 
            this.toolStripButton_copy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_copy.Image = global::EffectEditorPlugin.Properties.Resources._24_copy;
            resources.ApplyResources(this.toolStripButton_copy, "toolStripButton_copy");
            this.toolStripButton_copy.Name = "toolStripButton_copy";
            this.toolStripButton_copy.Click += new System.EventHandler(this.ToolStripMenuItem_copy_Click);
            // 
            // toolStripButton_paste
            // 
            this.toolStripButton_paste.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_paste.Image = global::EffectEditorPlugin.Properties.Resources._24_paste;
            resources.ApplyResources(this.toolStripButton_paste, "toolStripButton_paste");
            this.toolStripButton_paste.Name = "toolStripButton_paste";
            this.toolStripButton_paste.Click += new System.EventHandler(this.ToolStripMenuItem_paste_Click);
            // 
            // toolStripButton_remove
            // 
            resources.ApplyResources(this.toolStripButton_remove, "toolStripButton_remove");
            this.toolStripButton_remove.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_remove.Image = global::EffectEditorPlugin.Properties.Resources._24_trash;
            this.toolStripButton_remove.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.toolStripButton_remove.Name = "toolStripButton_remove";
            this.toolStripButton_remove.Click += new System.EventHandler(this.toolStripButton_remove_Click);
            // 
            // toolStripSeparator3
            // 
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            this.toolStripSeparator3.Margin = new System.Windows.Forms.Padding(2, 0, 0, 0);
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // toolStripButton_importCsv
            // 
            resources.ApplyResources(this.toolStripButton_importCsv, "toolStripButton_importCsv");
            this.toolStripButton_importCsv.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_importCsv.Image = global::EffectEditorPlugin.Properties.Resources._24_csv_import;
            this.toolStripButton_importCsv.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.toolStripButton_importCsv.Name = "toolStripButton_importCsv";
            // 
            // toolStripButton_exportCsv
            // 
            resources.ApplyResources(this.toolStripButton_exportCsv, "toolStripButton_exportCsv");
            this.toolStripButton_exportCsv.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_exportCsv.Image = global::EffectEditorPlugin.Properties.Resources._24_csv_export;
            this.toolStripButton_exportCsv.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.toolStripButton_exportCsv.Name = "toolStripButton_exportCsv";
            this.toolStripButton_exportCsv.Click += new System.EventHandler(this.toolStripButton_exportCsv_Click);
            // 
            // toolStripButton_exportAllCsv
            // 
            resources.ApplyResources(this.toolStripButton_exportAllCsv, "toolStripButton_exportAllCsv");
            this.toolStripButton_exportAllCsv.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_exportAllCsv.Image = global::EffectEditorPlugin.Properties.Resources._24_csv_exportALL;
            this.toolStripButton_exportAllCsv.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.toolStripButton_exportAllCsv.Name = "toolStripButton_exportAllCsv";
            this.toolStripButton_exportAllCsv.Click += new System.EventHandler(this.toolStripButton_exportCsv_Click);
            // 
            // captionBar_mapList
            // 
            this.captionBar_mapList.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(this.captionBar_mapList, "captionBar_mapList");
            this.captionBar_mapList.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.captionBar_mapList.Name = "captionBar_mapList";
            this.captionBar_mapList.ResizeWithSplitterDefaultSize = 200;
            this.captionBar_mapList.ResizeWithSplitterMinSize = 35;
            this.captionBar_mapList.SearchBoxMaxWidth = 200;
            this.captionBar_mapList.SearchBoxMinWidth = 35;
            this.captionBar_mapList.SearchEnabled = true;
            this.captionBar_mapList.Tag = "MapList";
            this.captionBar_mapList.SearchTextChanged += new System.Action<SBControl.SBCaptionBar>(this.captionBar_mapList_SearchTextChanged);
            // 
            // sbListView1
            // 
            this.sbListView1.AllowDrop = true;
            resources.ApplyResources(this.sbListView1, "sbListView1");
            this.sbListView1.LargeImageList = this.imageList2;
            this.sbListView1.Name = "sbListView1";
            this.sbListView1.OwnerDraw = false;
            this.sbListView1.ShowItemToolTips = false;
            this.sbListView1.SmallImageList = null;
            this.sbListView1.View = System.Windows.Forms.View.LargeIcon;
            this.sbListView1.GetThumbnailImage += new SBControl.SBThumbnailListViewGetThumbnailImageEventHandler(this.sbListView1_GetThumbnailImage);
            this.sbListView1.SelectedIndexChanged += new System.EventHandler(this.sbListView1_SelectedIndexChanged);
            this.sbListView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.sbListView1_KeyDown);
            this.sbListView1.Leave += new System.EventHandler(this.sbListView1_Leave);
            this.sbListView1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.sbListView1_MouseDoubleClick);
            // 
            // imageList2
            // 
            this.imageList2.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.imageList2, "imageList2");
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // sbCaptionBar_folder_preview
            // 
            this.sbCaptionBar_folder_preview.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(this.sbCaptionBar_folder_preview, "sbCaptionBar_folder_preview");
            this.sbCaptionBar_folder_preview.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.sbCaptionBar_folder_preview.Name = "sbCaptionBar_folder_preview";
            this.sbCaptionBar_folder_preview.ResizeWithSplitterDefaultSize = 200;
            this.sbCaptionBar_folder_preview.ResizeWithSplitterMinSize = 35;
            this.sbCaptionBar_folder_preview.SearchBoxMaxWidth = 96;
            this.sbCaptionBar_folder_preview.SearchBoxMinWidth = 96;
            this.sbCaptionBar_folder_preview.SearchEnabled = false;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            // 
            // EffectTool
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CaptionImage = global::EffectEditorPlugin.Properties.Resources._24_animationtool;
            this.CaptionImageText = "Sprite Tool";
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.splitContainer2);
            this.MinimizeBox = false;
            this.Name = "EffectTool";
            this.ShowApplyButton = true;
            this.ShowCancelButton = true;
            this.ShowCloseButton = true;
            this.ShowInTaskbar = false;
            this.ShowOKButton = true;
            this.KeyPreview = true;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.EffectTool_KeyDown);
            this.OnOK += new System.EventHandler(this.EffectTool_OnOK);
            this.OnApply += new System.EventHandler(this.EffectTool_OnApply);
            this.Deactivate += new System.EventHandler(this.EffectTool_Deactivate);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EffectTool_FormClosing);
            this.Controls.SetChildIndex(this.minimizeButton, 0);
            this.Controls.SetChildIndex(this.maximizeButton, 0);
            this.Controls.SetChildIndex(this.closeButton, 0);
            this.Controls.SetChildIndex(this.splitContainer2, 0);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeView_effectList)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.toolStrip2)).EndInit();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.captionBar_mapList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbListView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbCaptionBar_folder_preview)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.ImageList imageList1;
        private Yukar.Tool.Controls.SplitContainer splitContainer2;
        private SBControl.SBToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton toolStripButton_add;
        private System.Windows.Forms.ToolStripButton toolStripButton_remove;
        private System.Windows.Forms.ToolStripButton toolStripButton_importCsv;
        private System.Windows.Forms.ToolStripButton toolStripButton_exportAllCsv;
        private SBControl.MultiSelectTreeView treeView_effectList;
        private SBControl.SBContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_cut;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_copy;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_paste;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_delete;
        private SBControl.SBCaptionBar captionBar_mapList;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton toolStripButton_addSpriteSet;
        private SBControl.SBThumbnailListView sbListView1;
        private System.Windows.Forms.ImageList imageList2;
        private SBControl.SBCaptionBar sbCaptionBar_folder_preview;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.ToolStripButton toolStripButton_exportCsv;
        private System.Windows.Forms.ToolStripButton toolStripButton_copy;
        private System.Windows.Forms.ToolStripButton toolStripButton_paste;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_rename;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_duplicate;
    }
}
