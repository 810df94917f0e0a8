/*
 * Edits sprite sets and their motions in the catalog through a tree on the left and either a
 * thumbnail list or an EffectEditPanel on the right. The constructor builds a flat tree of sets
 * from the root folder of signature 4399, with one child node per motion. It then serializes every
 * set, sprite and signature-4399 folder into the `backup` stream and starts a background worker
 * that drains `createRomThumbnailList`. Selecting a motion shows the edit panel, and selecting a
 * set fills the list view. Add, paste, duplicate, remove, drag-drop and rename update tree nodes,
 * `NSpriteSet.motions` and the catalog together, so the tree order matches the model order. Apply
 * retakes the snapshot, closing with Cancel restores it, and `haveChangedItem` compares a fresh
 * serialization against it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using Yukar.Common;
using System.Text;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using Yukar.Common.Rom;
using SBControl;
using Yukar.Common.Resource;
using Yukar.Tool.Popup;
using Yukar.Tool;
using Yukar.Engine;
using SBControl.Util;
using static Yukar.Common.Rom.RomItem;
using Util = Yukar.Tool.Util;

namespace EffectEditorPlugin
{
    public partial class EffectTool : Yukar.Tool.Controls.EditorForm, IEditPanelOwner
    {
        // 指定したフォルダの固有のGUID
        static private Guid treeViewId = new Guid("{328C3523-5093-4CE4-910F-C10C9E12689C}");
        /// <summary>
        /// Text colour for resources that `isSystemResource` reports as system items. It is used
        /// for tree labels in DrawNode and for list items when a set is shown.
        /// </summary>
        static private Color systemProjectColor = Yukar.Tool.Util.ReadOnlyColor;

        /// <summary>
        /// Static, so every EffectTool shares it; each constructor call overwrites it with its own
        /// def.
        /// </summary>
        public static PluginDef selfDef;

        /// <summary>
        /// Taken once in the constructor from the CatalogManager. The paste handler uses its own
        /// local `Catalog.sInstance` instead of this field.
        /// </summary>
        private Catalog catalog;

        /// <summary>
        /// Created on the first motion selection and reused afterwards through setRom. It is
        /// hidden, not disposed, while a set is shown. It stays null until a motion has been
        /// selected, and setToModified and AfterLabelEdit dereference it.
        /// </summary>
        private EffectEditPanel currentPanel = null;
        /// <summary>
        /// The node of the set that owns the current selection: the parent node when a motion is
        /// selected, or the node itself when a set is selected. AfterLabelEdit uses it to tell a
        /// motion rename from a set rename.
        /// </summary>
        private TreeNode currentSet = null;
        /// <summary>
        /// Maps each backed-up item's position in `catalog.getFullList()` to the item. It is paired
        /// with the `backup` stream and handed to restoreBackup when the form closes with Cancel.
        /// </summary>
        private Dictionary<int, RomItem> backupRomDic = new Dictionary<int, RomItem>();
        /// <summary>
        /// Records sprites and sets created by the add buttons since the last Apply.
        /// EffectTool_OnApply clears it.
        /// </summary>
        private List<RomItem> addedRom = new List<RomItem>();

        // OKボタンを押した時点のバックアップ
        private System.IO.MemoryStream backup = null;

        /// <summary>
        /// Initialized in the constructor to centre this form on its parent.
        /// </summary>
        FormUtil util = new FormUtil();
        /// <summary>
        /// The rom whose thumbnail is stale because it was edited in the panel. SetUpdateRom
        /// deletes that thumbnail and queues the rom for regeneration when the value changes.
        /// </summary>
        private RomItem updateRom = null;
        /// <summary>
        /// Written by startDrag and returned by getDraggingNodes when the drag helper asks which
        /// nodes are moving.
        /// </summary>
        private TreeNode[] draggingNodes;

        /// <summary>
        /// When true, isSystemResource returns false for everything, so no item is read-only or
        /// drawn in the system colour.
        /// </summary>
        private bool isSystemProject = false;

        /// <summary>
        /// Tick count at the start of a delete. It is passed to every processRefreshList call so
        /// the progress window can use the elapsed time.
        /// </summary>
        private long refreshStartTime = 0;
        /// <summary>
        /// Created by processRefreshList during a delete and closed by closeProgress afterwards. It
        /// can stay null if no window was opened.
        /// </summary>
        private ProgressWindow progress = null;
        /// <summary>
        /// Queue of roms that need thumbnails, shared by the UI thread and backgroundWorker1. The
        /// worker always takes index 0. AfterSelect moves a set's sprites to the front, while
        /// DrawNode and GetThumbnailImage append roms they could not draw, checking Contains first
        /// so none is queued twice.
        /// </summary>
        private List<RomItem> createRomThumbnailList = new List<RomItem>();
        /// <summary>
        /// ツールクラス初期化
        /// </summary>
        /// <param name="def"></param>
        public EffectTool(PluginDef def)
        {
            // Stored before InitializeComponent so the static def is in place while the designer
            // code runs.
            selfDef = def;
            // Must run before anything below touches the tree, the list view or the worker,
            // because it creates them.
            InitializeComponent();

            // Makes the form open centred on its parent.
            util.initialize(this, FormStartPosition.CenterParent, false);

            // Every later lookup, add, delete and backup in this tool goes through this catalog
            // instance.
            catalog = CatalogManager.getSelf().catalog;

            // Folder expand state is kept under this fixed id. InitializeNodeId gives each node
            // its rom guid so that stored state can be matched to nodes.
            treeView_effectList.SetupFolderStatusManager(treeViewId);

            // The tree is filled before the snapshot is taken, and both read the same catalog
            // state.
            refreshEffectList();
            // This snapshot is the "unchanged" baseline for haveChangedItem and the restore point
            // used when the form is cancelled.
            createBackUp();

            // Apply stays disabled until setToModified reports an edit from the panel.
            EnableApplyButton = false;

            // サムネイル作成開始
            backgroundWorker1.RunWorkerAsync();

            // The base form calls this delegate to learn whether anything differs from the last
            // snapshot.
            this.HaveChangedItem += this.haveChangedItem;

            // Read once here; later changes to the project type are not seen by this form.
            isSystemProject = Yukar.Tool.Util.IsSystemProject();

            // ドラッグ アンド ドロップ対応
            TreeViewHelper.addMultiDragDropSupportToTreeView(treeView_effectList, startDrag, beforeDragDrop, setCategory, null, null, getDraggingNodes, null);

            // The tree's search filter. It is called with each node and the caption bar's search
            // text, and matching is done in ItsTargetNode.
            treeView_effectList.NodeCheck = this.ItsTargetNode;
        }

        private void EffectTool_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so the form sees Ctrl+D before the focused control.
            // SuppressKeyPress stops the key from reaching that control. doDuplicate itself still
            // acts only when the tree has focus.
            if (e.Control && e.KeyCode == Keys.D)
            {
                doDuplicate();
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// バックアップを作成する
        /// </summary>
        private void createBackUp(System.IO.MemoryStream inBackup, Dictionary<int, RomItem> inBackupRomDic)
        {
            // Positions in this list become the dictionary keys, so the same catalog order yields
            // the same keys on every backup. Dictionary.Add throws if two items give the same
            // position.
            List<RomItem> fullList = catalog.getFullList();
            // Sets are added first, then sprites, and folders come in the next loop.
            foreach (RomItem rom in getRomList())
            {
                int index = fullList.IndexOf(rom);
                inBackupRomDic.Add(index, rom);
            }

            foreach (Folder folder in getFolderList())
            {
                // Only folders of signature 4399 are included, matching what refreshEffectList
                // reads.
                int index = fullList.IndexOf(folder); 
                inBackupRomDic.Add(index, folder);
            }

            // RomItemを変数に保存
            Util.SaveRomItems(inBackup, inBackupRomDic.Values.ToArray(), true);
        }

        /// <summary>
        /// Replaces both the stream and the dictionary with fresh ones. EffectTool_OnApply closes
        /// the previous stream before calling this.
        /// </summary>
        private void createBackUp()
        {
            backup = new System.IO.MemoryStream();
            backupRomDic = new Dictionary<int, RomItem>();
            createBackUp(backup, backupRomDic);
        }

        /// <summary>
        /// Only motions that share the first selected node's parent set are dragged. Example: with
        /// A and B selected under Set1 and C under Set2, and A first, the result is [A, B].
        /// Selecting a set first, or nothing, yields an empty array.
        /// </summary>
        private void startDrag(MultiSelectTreeView view)
        {
            if (treeView_effectList.SelectedNodes.Count > 0)
            {
                List<TreeNode> selectedNodes = new List<TreeNode>();
                TreeNode node = treeView_effectList.SelectedNodes[0].Parent;
                if (node != null && SBTreeView.getNodeTag(node) is NSpriteSet)
                {
                    foreach (TreeNode n in treeView_effectList.SelectedNodes)
                    {
                        if (n.Parent == node && SBTreeView.getNodeTag(n) is NSprite)
                            selectedNodes.Add(n);
                    }
                    draggingNodes = selectedNodes.ToArray();
                    return;
                }
            }
            draggingNodes = new TreeNode[0];
        }

        private TreeViewHelper.Availability beforeDragDrop(TreeNode inTarget, TreeNode inNode)
        {
            if (!isSystemResource(inNode))
            {
                // A null target means the drop fell below every node, so it is treated as a drop
                // on the last top-level node.
                var target = inTarget == null ? treeView_effectList.Nodes[treeView_effectList.Nodes.Count - 1] : inTarget;
                if (inNode.Parent != null)
                {
                    // For a non-system node, dropping onto its own set or onto a sibling motion is
                    // refused. System nodes skip this check and always get All.
                    if (target == inNode.Parent || target.Parent == inNode.Parent)
                    {
                        // 同じフォルダ内での移動は不可
                        return TreeViewHelper.Availability.None;
                    }
                }
            }

            return TreeViewHelper.Availability.All;
        }

        /// <summary>
        /// Called after a drop, with the node already in its new place. It returns without change
        /// unless the node is a motion and its new parent is a set.
        /// </summary>
        private void setCategory(TreeNode inNode, String inCategory)
        {
            NSprite sprite = SBTreeView.getNodeTag(inNode) as NSprite;
            if (sprite == null)
                return;

            var folder = SBTreeView.getNodeTag(inNode.Parent) as NSpriteSet;
            if (folder == null)
                return;

            // After the drop, the motion whose sprite guid matches the dropped node is moved from
            // the set that had it to the node's new index in its new set. This keeps the model
            // order equal to the tree order.
            var owner = getSpriteSetList(catalog.getRootFolderFromSignature(4399, false))
                .FirstOrDefault(x => x != null && x.motions.Any(m => m.sprite.getGuid() == sprite.guId)) ?? folder;
            // `owner` can be the same set as `folder`. In that case the motion is removed and
            // reinserted in the same list. The loop breaks straight after Remove, so enumeration
            // never continues over the changed list. Example: the first motion of Set1 dropped as
            // the second child of Set2 is removed from Set1.motions and inserted at index 1 of
            // Set2.motions.
            foreach (var motion in owner.motions)
            {
                if (motion.sprite.getGuid() == sprite.guId)
                {
                    owner.motions.Remove(motion);
                    folder.motions.Insert(inNode.Index, motion);
                    break;
                }
            }
        }

        /// <summary>
        /// The drag helper calls this after startDrag and gets that call's result.
        /// </summary>
        private TreeNode[] getDraggingNodes(MultiSelectTreeView view)
        {
            return draggingNodes;
        }

        /// <summary>
        /// Resolves the node's tag as a ResourceItem and defers to the overload below.
        /// </summary>
        private bool isSystemResource(TreeNode inNode)
        {
            var r = SBTreeView.getNodeTag(inNode) as ResourceItem;
            return isSystemResource(r);
        }
        private bool isSystemResource(ResourceItem inResourceItem)
        {
            // In a system project every item is editable, so the catalog check is skipped.
            if (isSystemProject)
                return false;

            return CatalogManager.isSystemResource(inResourceItem);
        }

        /// <summary>
        /// Serializes the current state exactly as createBackUp does, into a throwaway stream and
        /// dictionary, then compares the bytes with `backup`. A nonzero result from compareBinary
        /// means there are unsaved changes. Each call serializes every set, sprite and folder.
        /// </summary>
        private bool haveChangedItem()
        {
            using (var stream = new System.IO.MemoryStream())
            {
                createBackUp(stream, new Dictionary<int, RomItem>());
                if (Yukar.Common.Util.compareBinary(backup, stream) != 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Flattens nested folders depth first. Non-folder children are cast with `as`, so any
        /// child that is not a set becomes a null entry. This is why setCategory filters out null.
        /// </summary>
        private List<NSpriteSet> getSpriteSetList(Folder inFolder)
        {
            List<NSpriteSet> setList = new List<NSpriteSet>();
            foreach (RomItem rom in inFolder.Childs)
            {
                Folder folder = rom as Folder;
                if (folder != null)
                    setList.AddRange(getSpriteSetList(folder));
                else
                    setList.Add(rom as NSpriteSet);
            }

            return setList;
        }

        /// <summary>
        /// Recurses through folders, but each set found becomes a top-level node, so the tree is a
        /// flat list of sets whatever the folder depth. Each set is fetched from the catalog by
        /// guid so the node holds the catalog's instance, and a guid the catalog does not know adds
        /// no node.
        /// </summary>
        private void addItems(List<RomItem> inItems)
        {
            foreach (RomItem rom in inItems)
            {
                Folder folder = rom as Folder;
                if (folder != null)
                    addItems(folder.Childs);
                else
                {
                    if (rom is NSpriteSet)
                    {
                        NSpriteSet spriteSet = catalog.getItemFromGuid(rom.guId, false) as NSpriteSet;
                        if (spriteSet != null)
                        {
                            var node = treeView_effectList.Nodes.Add(spriteSet.Name);
                            SBTreeView.setNodeTag(node, spriteSet);

                            addItems(node.Nodes, spriteSet.motions);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one child node per motion. The node text is the motion's name, while the tag is the
        /// sprite resolved from the motion's reference.
        /// </summary>
        private void addItems(TreeNodeCollection inNodes, List<NSpriteSet.Motion> inMotions)
        {
            foreach (var motion in inMotions)
            {
                var node = inNodes.Add(motion.name);
                SBTreeView.setNodeTag(node, motion.sprite.getResource(null));
            }
        }
        /// <summary>
        /// Rebuilds the tree from the catalog inside BeginUpdate/EndUpdate. If nothing ends up
        /// selected, it selects the first set in visible order and then focuses the tree. With an
        /// empty tree it returns before focusing.
        /// </summary>
        private void refreshEffectList()
        {
            var effectRootFolder = catalog.getRootFolderFromSignature(4399, false);

            treeView_effectList.BeginUpdate();
            treeView_effectList.Nodes.Clear();

            addItems(effectRootFolder.Childs);

            treeView_effectList.EndUpdate();

            if (treeView_effectList.Nodes.Count == 0)
                return;

            if (treeView_effectList.SelectedNode == null)
            {
                // NextVisibleNode skips children of collapsed sets. Because every top-level node
                // is a set, this normally stops at Nodes[0].
                for (var node = treeView_effectList.Nodes[0]; node != null; node = node.NextVisibleNode)
                {
                    if (SBTreeView.getNodeTag(node) is NSpriteSet)
                    {
                        treeView_effectList.SelectedNode = node;
                        break;
                    }
                }
            }
            treeView_effectList.Focus();
        }

        #region IEditPanelOwner メンバ
        /// <summary>
        /// The panel calls this after each edit. It marks the edited rom's thumbnail as stale, then
        /// enables Apply only when the Apply button is shown.
        /// </summary>
        public void setToModified()
        {
            #region 暫定サムネイル処理
            SetUpdateRom(currentPanel.EditRom);
            #endregion

            if (ShowApplyButton)
                EnableApplyButton = true;

        }

        /// <summary>
        /// Does nothing when the same rom is passed again. Otherwise it deletes the previous rom's
        /// thumbnail and queues that rom for regeneration, then remembers the new one. Example:
        /// after editing sprite S, AfterSelect calls this with null, so S's thumbnail is deleted, S
        /// is queued and `updateRom` becomes null.
        /// </summary>
        private void SetUpdateRom(RomItem inRom)
        {
            if (updateRom == inRom)
            {
                return;
            }
            // 古いサムネイルを削除
            if (updateRom != null)
            {
                Util.DeleteThumbnail(updateRom);
                // 一覧のアイコンも同時に削除
                foreach (TreeNode node in treeView_effectList.ParseAllNodes())
                {
                    if (SBTreeView.getNodeTag(node) == updateRom)
                    {
                        // The set's thumbnail is deleted only when the edited sprite is that set's
                        // first motion. A motion node with no set parent leaves the set thumbnail
                        // alone.
                        var parentTag = SBTreeView.getNodeTag(node.Parent) as NSpriteSet;
                        if (parentTag == null)
                            break;
                        if (parentTag.motions[0].sprite.getGuid() != updateRom.guId)
                            break;

                        Util.DeleteThumbnail(parentTag);
                        break;
                    }
                }
            }
            try
            {
                // When `updateRom` was null this queues a null entry, which the background worker
                // skips.
                createRomThumbnailList.Add(updateRom);
            }
            catch (Exception) { }
            updateRom = inRom;
        }

        #endregion

        private void UpdateEnabledToolButton()
        {
            // Copy, add, export, cut and remove all depend only on whether any node is selected.
            toolStripButton_copy.Enabled =
            toolStripButton_add.Enabled =
            ToolStripMenuItem_copy.Enabled =
            ToolStripMenuItem_cut.Enabled =
            toolStripButton_exportCsv.Enabled =
            toolStripButton_remove.Enabled = treeView_effectList.SelectedNodes.Count > 0;

            var tag = SBTreeView.getNodeTag(treeView_effectList.SelectedNode);
            var matched = false;
            // Rule for paste: clipboard content of signature 4399 may be pasted unless a motion is
            // selected, and content of signature 4398 needs a set or motion selected.
            // contextMenuStrip_Opening repeats the same rule for the menu item.
            if (CopyInfo.isMatchedCurrentTypeAndClipboard(4399, true))
            {
                matched = tag is NSprite ? false /*ひとつだけ*/ : true;
            }
            else if (CopyInfo.isMatchedCurrentTypeAndClipboard(4398, true))
            {
                matched = (tag is NSpriteSet) || (tag is NSprite);
            }
            toolStripButton_paste.Enabled = matched;
        }

        private void treeView_effectList_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Runs before the null check, so the buttons reflect the selection even when no node
            // is given.
            UpdateEnabledToolButton();

            if (e.Node == null)
                return;

            // 後変更を適用するアイコンを削除
            SetUpdateRom(null);

            // The tag is either a motion's sprite or a set, so the two branches below cover the
            // tree.
            var rom = SBTreeView.getNodeTag(e.Node);

            //リソースが直接選択された場合（現状、folderはありえない）
            NSprite sprite = rom as NSprite;
            // Motion selected: the thumbnail list is hidden and the edit panel shows this sprite,
            // read-only for system resources.
            if (sprite != null)
            {
                sbListView1.Visible = false;

                // The motion's parent set becomes the current set, which rename checks use for
                // duplicate names.
                currentSet = e.Node.Parent;
                // パネル表示
                if (currentPanel == null)
                {
                    //新しく確保
                    currentPanel = new EffectEditPanel(sprite, null);

                    currentPanel.setOwner(this);
                    currentPanel.Dock = System.Windows.Forms.DockStyle.Fill;

                    currentPanel.setReadOnly(isSystemResource(sprite));
                    splitContainer2.Panel2.Controls.Add(currentPanel);
                }
                else
                {
                    currentPanel.Visible = true;
                    // Reuses the existing panel. The -1 arguments are passed as they stand.
                    currentPanel.setRom(sprite, -1, -1);
                    currentPanel.setReadOnly(isSystemResource(sprite));
                }
                return;
            }

            //セットが選択された場合
            NSpriteSet set = rom as NSpriteSet;
            // Set selected: the list view is refilled with the set's sprites and the edit panel is
            // hidden.
            if (set != null)
            {
                currentSet = e.Node;

                // リスト
                sbListView1.BeginUpdate();
                sbListView1.Items.Clear();
                // Sprites the catalog cannot resolve stay as null entries. This keeps this array
                // aligned with `set.motions`, and both loops skip the nulls.
                ResourceItem[] spriteList = set.motions.Select(x => x.sprite.getResource(catalog)).ToArray();
                foreach (var sprite2 in spriteList)
                {
                    if (sprite2 == null) continue;

                    var slvi = new SBThumbnailListViewItem(sprite2.Name);
                    slvi.Tag = sprite2;
                    sbListView1.Items.Add(slvi);

                    if (isSystemResource(sprite2))
                        slvi.ForeColor = systemProjectColor;
                }
                // Walking backwards while inserting at 0 moves the set's sprites to the front of
                // the queue in motion order without duplicates. Example: motions [A, B, C] and
                // queue [X, B] give [A, B, C, X].
                for (var i = spriteList.Length - 1; i >= 0; i--)
                {
                    try
                    {
                        var spriteItem = spriteList[i];
                        if (spriteItem == null)
                            continue;
                        if (createRomThumbnailList.Contains(spriteItem))
                            createRomThumbnailList.Remove(spriteItem);
                        createRomThumbnailList.Insert(0, spriteItem);
                    }
                    catch (Exception) { }
                }
                try
                {
                    // The set is placed at index 1, just after its first sprite. Continuing the
                    // example: [A, Set, B, C, X]. With an empty queue the set is queued alone.
                    if (createRomThumbnailList.Contains(set))
                        createRomThumbnailList.Remove(set);
                    if (createRomThumbnailList.Count == 0)
                        createRomThumbnailList.Add(set);
                    else
                        createRomThumbnailList.Insert(1, set);
                }
                catch (Exception) { }
                sbListView1.EndUpdate();
                sbListView1.Visible = true;
                // The panel may not exist yet if no motion has ever been selected.
                currentPanel?.Hide();
            }
        }

        #region IEditPanelOwner メンバ


        /// <summary>
        /// Ignores `name` and sets the selected node's text to its sprite's name. It assumes the
        /// selected node is a motion.
        /// </summary>
        void IEditPanelOwner.setTabName(EditPanel panel, String name)
        {

            TreeNode node = treeView_effectList.SelectedNode;
            var motion = SBTreeView.getNodeTag(node) as NSprite;
            node.Text = motion.name;
        }

        /// <summary>
        /// Nothing to refresh here; the tree is updated directly by each handler.
        /// </summary>
        void IEditPanelOwner.refresh()
        {
        }
        #endregion

        private void EffectTool_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Asks the thumbnail worker to stop before any restore, so it stops picking new queue
            // entries.
            backgroundWorker1.CancelAsync();

            // Only a Cancel result rolls back to the last snapshot (from the constructor or the
            // last Apply). OK and Apply keep the current state. The two types are passed to
            // restoreBackup as its exclusion list.
            if (DialogResult == DialogResult.Cancel && backup != null)
            {
                Type[] excludeTypes = { typeof(NSpriteSet), typeof(NSprite) };
                Util.restoreBackup(backup, backupRomDic, catalog, excludeTypes, false);
            }

            // Lets the panel release its own state when the form closes.
            if (currentPanel != null)
                currentPanel.onClose();
        }

        /// <summary>
        /// モーションの追加
        /// </summary>
        private void toolStripButton_add_Click(object sender, EventArgs e)
        {
            // The dialog is limited to 2D texture images. `totalNewList` holds what was picked,
            // and `addList` is forwarded to the panel.
            using (var dlg = new SelectResourceDialog())
            {
                dlg.Set2DImageOnly(true);
                dlg.setType(typeof(Yukar.Common.Resource.Texture), true, true, true, false, false, false);

                if (dlg.ShowDialog() != DialogResult.OK)
                    return;

                List<RomItem> newRoms = dlg.totalNewList;
                if (newRoms.Count == 0)
                    return;

                currentPanel?.UpdateData(dlg.addList);

                // When a motion is selected, the new motions go into its parent set.
                var node = treeView_effectList.SelectedNode;
                var set = SBTreeView.getNodeTag(node) as NSpriteSet;
                if (set == null)
                {
                    node = node.Parent;
                    set = SBTreeView.getNodeTag(node) as NSpriteSet;
                }
                // Holds the sprites already in the set, plus each one added below, so
                // CreateNewName keeps motion names unique within this set.
                List<RomItem> romItems = new List<RomItem>(set.motions.Count);
                foreach (NSpriteSet.Motion motion in set.motions)
                {
                    romItems.Add(motion.sprite.getResource(null));
                }

                treeView_effectList.BeginUpdate();
                foreach (var rom in newRoms)
                {
                    var tex = rom as Yukar.Common.Resource.Texture;

                    NSprite sprite;
                    // A texture becomes a one-frame sprite whose single cell uses graphicIndex 0,
                    // meaning the first entry of `graphics`, which is this texture's guid.
                    // Example: picking texture "fire" for a set that already has a motion named
                    // "fire" gives a name from CreateNewName that differs from it.
                    if (tex != null)
                    {
                        // 画像アセットの場合、デフォルト値のスプライトを作成してあげる。
                        var uniqueName = Util.CreateNewName(romItems, tex.name);
                        sprite = new NSprite();
                        sprite.name = uniqueName;

                        NSprite.Frame frame = new NSprite.Frame();

                        var nodeDef = frame.getNode(0, true);
                        nodeDef.cell = new NSprite.CellDef();
                        nodeDef.cell.graphicIndex = 0;

                        sprite.graphics.Add(tex.guId);
                        sprite.timeline.Add(frame);
                    }
                    else
                    {
                        // スプライト
                        sprite = new NSprite();
                        // A non-texture pick becomes an empty sprite named from the Motion
                        // resource string and made unique against the whole catalog, with one
                        // blank frame.
                        sprite.name = Properties.Resources.str_Motion;
                        sprite.name = Util.getUniqueName(this.catalog, sprite);
                        // The editor needs at least one frame, as a texture's motion has.
                        sprite.timeline.Add(new NSprite.Frame());
                        this.catalog.addItem(sprite, Catalog.OVERWRITE_RULES.ID);
                    }

                    if (sprite != null)
                    {
                        // セットへ登録
                        NSpriteSet.Motion motion = new NSpriteSet.Motion();
                        // スプライト作成中にサムネイル作成処理が走る可能性があるため先に追加
                        motion.sprite.setGuid(sprite.guId);
                        set.motions.Add(motion);

                        // TreeViewへ追加
                        motion.name = sprite.name;
                        this.catalog.addItem(sprite, Catalog.OVERWRITE_RULES.ID);
                        var addNode = node.Nodes.Add(sprite.name);
                        SBTreeView.setNodeTag(addNode, sprite);
                        romItems.Add(sprite);
                        // Recorded as created since the last Apply.
                        addedRom.Add(sprite);
                    }
                }
                treeView_effectList.EndUpdate();
            }
        }

        /// <summary>
        /// セットの追加
        /// </summary>
        private void toolStripButton_addSpriteSet_Click(object sender, EventArgs e)
        {
            using (var dlg = new SelectResourceDialog())
            {
                // The dialog offers items of the signature-4399 type. An empty-guid selection
                // means a new set is wanted.
                dlg.setType(Catalog.getTypeFromSignature(4399), false, false, true, false, false, false);
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;

                // Lets the open panel pick up resources added through the dialog.
                currentPanel?.UpdateData(dlg.addList);

                var set = dlg.selectRom as NSpriteSet;
                //新規
                if (set.guId == Guid.Empty)
                {
                    // A new set gets the set resource string as its base name, made unique against
                    // the catalog, and is added to it.
                    set = new NSpriteSet();

                    set.name = Properties.Resources.str_NSprite;
                    set.name = Util.getUniqueName(this.catalog, set);
                    this.catalog.addItem(set, Catalog.OVERWRITE_RULES.ID);
                }

                TreeNode addNode;
                // With nothing selected, the set is appended both in the tree and in the root
                // folder.
                if (treeView_effectList.SelectedNode == null)
                {
                    addNode = treeView_effectList.Nodes.Add(set.Name);
                    catalog.getRootFolderFromSignature(4399, false).AddChild(set, false);
                }
                else
                {
                    // Otherwise the set is inserted before the selected set (or the selected
                    // motion's set), both in the tree and in that set's parent folder.
                    var node = treeView_effectList.SelectedNode;
                    if (node.Parent != null)
                        node = node.Parent;

                    addNode = treeView_effectList.Nodes.Insert(treeView_effectList.Nodes.IndexOf(node), set.name);
                    var selectSet = SBTreeView.getNodeTag(node) as NSpriteSet;
                    Folder parent = selectSet.Parent;
                    parent.Childs.Insert(parent.Childs.IndexOf(selectSet), set);
                    // Inserting into Childs directly bypasses AddChild, so child ids are
                    // renumbered and Parent is set by hand.
                    parent.UpdateChildIds();
                    set.Parent = parent;
                }
                SBTreeView.setNodeTag(addNode, set);

                // An empty set adds no motion node and returns before `addedRom` is updated.
                if (set.motions.Count == 0)
                    return;

                // Only the first motion gets a node here. Selecting it opens the edit panel on
                // that sprite.
                var newMotionNode = addNode.Nodes.Add(set.motions[0].name);
                var newMotion = set.motions[0].sprite.getResource(null);
                SBTreeView.setNodeTag(newMotionNode, newMotion);
                treeView_effectList.SelectedNode = newMotionNode;

                addedRom.Add(set);
                addedRom.Add(newMotion);
            }
        }

        /// <summary>
        /// NodeからRomItemの探索
        /// </summary>
        private TreeNode findTreeNode(MultiSelectTreeView treeView, RomItem rom)
        {
            // Linear search by reference through every node. It returns null when the rom has no
            // node.
            foreach (TreeNode n in treeView.ParseAllNodes())
            {
                if (SBTreeView.getNodeTag(n) == rom)
                {
                    return n;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes one item from the tree, the list view and the catalog. `inIsEnd` marks the last
        /// item of a batch, and only that call repairs the selection and the right pane.
        /// </summary>
        private void doRemove(ResourceItem rom, Dictionary<String, int> inUsedFilePathCountDic, bool inIsEnd)
        {
            var removeIndex = 0;
            TreeNode itemView = findTreeNode(treeView_effectList, rom);
            // Deleting a sprite also drops every motion that points to it from the set of its
            // parent node.
            if (rom is NSprite)
            {
                (itemView?.Parent?.Tag as NSpriteSet)?
                    .motions.RemoveAll(x => x.sprite.getResource(null) == rom);
            }
            if (itemView != null)
            {
                TreeViewHelper.nodeRemove(itemView);
                // Read after the node is removed. It is only used below to choose a fallback
                // selection.
                removeIndex = itemView.Index;
            }

            foreach (ListViewItem item in sbListView1.Items)
            {
                if (item.Tag == rom)
                {
                    item.Remove();
                    break;
                }
            }

            // The shared path-count dictionary lets each deletion in the batch see counts left by
            // the earlier ones.
            catalog.deleteItem(rom, inUsedFilePathCountDic, true);

            if (!inIsEnd)   //最後ではないので処理しない
                return;

            var isCheckedAfterSelection = false;
            //選択がすでにない場合は選択を補完
            if (treeView_effectList.SelectedNode == null)
            {
                // Clamps the fallback to the last top-level node. Example: 3 sets left and
                // removeIndex 5 gives 2. With no nodes left it becomes -1 and nothing is selected.
                if (treeView_effectList.Nodes.Count <= removeIndex)
                    removeIndex = treeView_effectList.Nodes.Count - 1;
                if (removeIndex >= 0)
                    treeView_effectList.SelectedNode = treeView_effectList.Nodes[removeIndex];
            }

            // AfterSelect is called by hand so the panel or list is refreshed for the selection
            // that remains.
            if (treeView_effectList.SelectedNode != null
                && SBTreeView.getNodeTag(treeView_effectList.SelectedNode) is ResourceItem)
            {
                treeView_effectList_AfterSelect(treeView_effectList, new TreeViewEventArgs(treeView_effectList.SelectedNode));
                isCheckedAfterSelection = true;
            }

            // When no resource is selected, the panel is emptied and hidden so it does not keep
            // editing a deleted sprite.
            if (!isCheckedAfterSelection && currentPanel != null)
            {
                currentPanel.setRoms(null);
                currentPanel.Hide();
            }
        }

        /// <summary>
        /// 行削除
        /// </summary>
        private void toolStripButton_remove_Click(object sender, EventArgs e)
        {
            // Also used by Cut and the context menu's delete item.
            if (treeView_effectList.SelectedNodes.Count == 0)
                return;

            List<RomItem> deleteRomList = getSelectedRomList();
            bool containsSystemRom = false;
            // Checks CatalogManager directly rather than isSystemResource, so system items are
            // dropped here whatever `isSystemProject` is. The loop runs backwards so removals do
            // not shift unvisited entries.
            for (int i = deleteRomList.Count - 1; i >= 0; i--)
            {
                ResourceItem r = deleteRomList[i] as ResourceItem;
                if (CatalogManager.isSystemResource(r))
                {
                    deleteRomList.Remove(r);
                    containsSystemRom = true;
                    continue;

                }
            }
            if (containsSystemRom)
            {
                MessageBox.Show(this, Properties.Resources.str_Warn_SystemResource, Properties.Resources.str_Caution, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }


            List<RomItem> OtherProjectUsingList = new List<RomItem>();
            // checkUsed returns the users of the items and fills OtherProjectUsingList. Items that
            // are themselves being deleted are then taken out of that list.
            var usingRomList = CheckUsedUtil.checkUsed(deleteRomList, OtherProjectUsingList).Distinct().ToList();
            foreach (RomItem rom in deleteRomList)
            {
                OtherProjectUsingList.Remove(rom);
            }
            bool hasOtherProjectUsingList = OtherProjectUsingList.Count() > 0;
            // Cancel aborts the whole delete. Any answer other than Yes keeps the referenced
            // items. The users are then computed again and appended, so they are deleted too.
            if (hasOtherProjectUsingList)
            {
                var dr = Util.ShowDeleteConfirmMessageBox(
                    this,
                    Properties.Resources.str_Confirm_DeleteRom,
                    Properties.Resources.str_Caution,
                    usingRomList, null);
                if (dr == DialogResult.Cancel)
                    return;

                if (dr != DialogResult.Yes)
                    foreach (RomItem rom in OtherProjectUsingList)
                        deleteRomList.Remove(rom);

                OtherProjectUsingList.Clear();
                usingRomList = CheckUsedUtil.checkUsed(deleteRomList, OtherProjectUsingList).Distinct().ToList();
                deleteRomList.AddRange(usingRomList);

            }

            refreshStartTime = DateTime.Now.Ticks;
            // Collects the distinct types being deleted so the path-count dictionary is built only
            // for them.
            List<Type> types = new List<Type>();
            // 消すファイルが参照する他ファイルが含まれるファイル種リストを取得
            foreach (RomItem rom in deleteRomList)
            {
                ResourceItem r = rom as ResourceItem;
                if (r != null)
                {
                    Type type = r.GetType();
                    if (!types.Contains(type))
                        types.Add(type);
                }
            }
            Dictionary<String, int> usedFilePathCountDic = CheckUsedUtil.GetUsedFilePathCountDic(catalog, types);

            int count = deleteRomList.Count;
            int countIndex = 0;
            var addedList = new List<RomItem>();
            var noThumbnailList = new List<RomItem>();

            // Items whose thumbnail is being made are skipped and reported afterwards. Only the
            // last index gets `inIsEnd` true, so if that item is skipped the selection repair in
            // doRemove does not run.
            for (int index = 0; index < deleteRomList.Count; index++)
            {
                Util.processRefreshList(ref progress, this, ProgressWindow.ProgressSituation.DELETE_RESOURCE, refreshStartTime, deleteRomList[index].Name, countIndex++, count);
                if (deleteRomList[index] is ResourceItem)
                {
                    {
                        var ri = deleteRomList[index] as ResourceItem;
                        // サムネイル作成中は除外する
                        if (ri.ThumbnailStatus == ThumbnailStatusType.Doing)
                        {
                            noThumbnailList.Add(ri);
                        }
                        else
                        {
                            // Drops any pending thumbnail job before the item leaves the catalog.
                            ThumbnailMaker.removeJob(ri);
                            doRemove(ri, usedFilePathCountDic, index + 1 == deleteRomList.Count);
                            addedList.Add(ri);
                        }
                    }
                }
            }

            if (hasOtherProjectUsingList)
            {
                // The items that referenced deleted ones are checked against the catalog again.
                foreach (RomItem rom in usingRomList)
                    rom.CheckRecourceConsistency(catalog);
            }
            if (progress != null)
            {
                // A final tick with an empty name, then the window is closed.
                Util.processRefreshList(ref progress, this, ProgressWindow.ProgressSituation.DELETE_RESOURCE, refreshStartTime, "", countIndex++, count);
                Thread.Sleep(1);
                Util.closeProgress(ref progress);
            }

            if (noThumbnailList.Count > 0)
                MessageBox.Show(this, Properties.Resources.str_Warn_CantRemoveResourceInCreatingThumbnail, Properties.Resources.str_Caution, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            UpdateEnabledToolButton();
        }

        internal bool isMatchedCurrentTypeAndClipboard()
        {
            // True when the clipboard holds either kind of copy this tool can paste.
            return CopyInfo.isMatchedCurrentTypeAndClipboard(4399, true) ||
            CopyInfo.isMatchedCurrentTypeAndClipboard(4398, true);
        }

        private void ToolStripMenuItem_cut_Click(object sender, EventArgs e)
        {
            if (treeView_effectList.SelectedNode == null)
                return;

            // Copy runs first. If remove is then cancelled at its confirmation, the items stay on
            // the clipboard.
            ToolStripMenuItem_copy_Click(null, null);
            toolStripButton_remove_Click(null, null);
        }

        /// <summary>
        /// Lists the selected items first, then every non-folder item beneath them, skipping ones
        /// already listed. Example: selecting Set1 (motions A, B) gives [Set1, A, B]; selecting
        /// Set1 and A gives [Set1, A, B] as well.
        /// </summary>
        private List<RomItem> getSelectedRomList()
        {
            List<RomItem> romList = new List<RomItem>();

            foreach (TreeNode node in treeView_effectList.SelectedNodes)
            {
                var rom = TreeViewHelper.CastNotFolderRomItem(SBTreeView.getNodeTag(node));
                if (rom != null)
                {
                    romList.Add(rom);
                }
            }

            foreach (TreeNode node in treeView_effectList.SelectedNodes)
            {
                if (node.Nodes.Count > 0)
                {
                    foreach (TreeNode childNode in TreeViewHelper.ParseNodes(node.Nodes))
                    {
                        var rom = TreeViewHelper.CastNotFolderRomItem(SBTreeView.getNodeTag(childNode));
                        if (rom != null)
                        {
                            if (!romList.Contains(rom))
                            {
                                romList.Add(rom);
                            }
                        }
                    }
                }
            }

            return romList;
        }

        private void ToolStripMenuItem_copy_Click(object sender, EventArgs e)
        {
            if (treeView_effectList.SelectedNodes.Count == 0)
                return;

            // 編集中の確定
            cancelEdit();

            var romList = getSelectedRomList();

            // Any non-sprite in the list makes this a set copy under 4399, with the sprites
            // removed. Only sprites gives 4398. Example: [Set1, A, B] copies [Set1]; [A, B] copies
            // both sprites.
            var isEffect = false;
            foreach (var rom in romList)
            {
                if (!(rom is NSprite))
                {
                    isEffect = true;
                    break;
                }
            }
            short signature;
            if (isEffect)
            {
                //エフェクトタイプのコピーは、各モーションが含まれていないので除外
                for (int i = romList.Count - 1; i >= 0; i--)
                {
                    if (romList[i] is NSprite)
                        romList.RemoveAt(i);
                }

                signature = 4399;
            }
            else
            {
                signature = 4398;
            }

            Util.CopyRomItem(this, signature, romList);
            UpdateEnabledToolButton();
        }
        private void cancelEdit()
        {
            // EndEdit(true) cancels the label edit rather than committing it.
            treeView_effectList.SelectedNode?.EndEdit(true);
        }

        private void ToolStripMenuItem_paste_Click(object sender, EventArgs e)
        {
            if (!isMatchedCurrentTypeAndClipboard())
                return;
            // 編集中の確定
            cancelEdit();

            using (CopyInfo copyInfo = new CopyInfo(CopyInfo.Mode.READ))
            {
                Type type = null;
                byte[] dirName = null;
                // The copy data is read in a fixed order: type and project directory, items,
                // locale items, then folders. Any failed read ends the paste.
                if (!copyInfo.read(ref type, ref dirName))
                    return;

                String copyProjectDir = Encoding.UTF8.GetString(dirName);
                String projectDir = CatalogManager.getSelf().projectDir;
                bool copyFromDifferentProject = copyProjectDir != projectDir;

                List<RomItem> romObjList = new List<RomItem>();
                // ロケーレ
                List<RomItem> romLocaleList = new List<RomItem>();
                if (!copyInfo.read(ref romObjList))
                    return;

                if (!copyInfo.read(ref romLocaleList))
                    return;

                // フォルダリスト
                List<Folder> folderList = new List<Folder>();
                if (!copyInfo.read(ref folderList))
                    return;
                var catalog = Catalog.sInstance;

                // Motion paste. With a set selected, the sprites go to index 0. With a motion
                // selected, they go right after it. Anything else aborts.
                if (romObjList[0] is NSprite)
                {
                    var node = treeView_effectList.SelectedNodes[0];
                    int paste_index = 0;
                    var set = SBTreeView.getNodeTag(node) as NSpriteSet;
                    if (set == null)
                    {
                        if (SBTreeView.getNodeTag(node) is NSprite)
                        {
                            paste_index = node.Index + 1;
                            node = node.Parent;
                            set = SBTreeView.getNodeTag(node) as NSpriteSet;
                        }
                        else
                            return;
                    }
                    List<RomItem> romItems = new List<RomItem>(set.motions.Count + romObjList.Count - 1);
                    foreach (NSpriteSet.Motion motion in set.motions)
                    {
                        romItems.Add(motion.sprite.getResource(null));
                    }
                    treeView_effectList.BeginUpdate();
                    // Walking backwards and inserting each sprite at the same index keeps the
                    // copied order. Example: pasting [A, B] after the motion at index 1: B goes in
                    // at 2, then A at 2, giving [.., A, B, ..].
                    for (var i = romObjList.Count - 1; i >= 0; i--)
                    {
                        var sprite = romObjList[i] as ResourceItem;
                        if (sprite != null)
                        {
                            // A guid already in the catalog is replaced so the copy does not
                            // collide, and the dlc guid is cleared. The name is made unique among
                            // this set's motions.
                            if (catalog.isExistItem(sprite.guId))
                                sprite.guId = Guid.NewGuid();

                            sprite.dlcGuid = Guid.Empty;

                            NSpriteSet.Motion motion = new NSpriteSet.Motion();
                            motion.name = sprite.name = Util.CreateNewName(romItems, sprite.name);
                            romItems.Add(sprite);
                            motion.sprite.setResource(sprite);

                            // An index past the end appends, which matches how insertToList places
                            // the node.
                            if (paste_index == -1 || paste_index >= set.motions.Count)
                                set.motions.Add(motion);
                            else
                                set.motions.Insert(paste_index, motion);

                            catalog.addItem(sprite, Catalog.OVERWRITE_RULES.ID);
                            insertToList(node.Nodes, sprite, paste_index);
                        }
                    }
                    treeView_effectList.EndUpdate();
                }
                else
                {
                    // Set paste. Names are made unique among the top-level sets, and each set is
                    // appended to the root folder and to the end of the tree.
                    var nodes = treeView_effectList.Nodes;

                    List<RomItem> romItems = new List<RomItem>(nodes.Count + romObjList.Count - 1);
                    foreach (TreeNode node in nodes)
                    {
                        var tag = SBTreeView.getNodeTag(node) as NSpriteSet;
                        if (tag != null)
                            romItems.Add(tag);
                    }

                    treeView_effectList.BeginUpdate();

                    foreach (var romObj in romObjList)
                    {
                        // guIdは重複しないようにしてあげる
                        if (catalog.isExistItem(romObj.guId))
                            romObj.guId = Guid.NewGuid();

                        // 名称は重複しない名称に変更してあげる
                        romObj.name = Util.CreateNewName(romItems, romObj.name);

                        (romObj as NSpriteSet).dlcGuid = Guid.Empty;

                        var root = catalog.getRootFolderFromSignature(4399, false);
                        root.AddChild(romObj, false);
                        romItems.Add(romObj);
                        catalog.addItem(romObj, Catalog.OVERWRITE_RULES.ID);
                        var romNode = insertToList(nodes, romObj);

                        // モーション
                        var motions = (romObj as NSpriteSet).motions;
                        // Each motion's sprite is looked up in the locale list by guid. Motions
                        // with no match are removed, and `index--` makes the loop check the entry
                        // that moved into that slot.
                        for (int index = 0; index < motions.Count; index++)
                        {
                            var motion = motions[index];
                            NSprite motionSprite = null;
                            foreach (RomItem locale in romLocaleList)
                            {
                                if (locale.guId == motion.sprite.getGuid())
                                {
                                    motionSprite = locale as NSprite;
                                    break;
                                }
                            }

                            if (motionSprite == null)
                            {
                                //スプライトがないので削除
                                motions.RemoveAt(index);
                                index--;
                                continue;
                            }

                            // Only a clashing sprite gets a new guid, and the motion is repointed
                            // to it. Otherwise the motion's existing reference already matches.
                            if (catalog.isExistItem(motionSprite.guId))
                            {
                                // guIdは重複しないようにしてあげる
                                motionSprite.guId = Guid.NewGuid();

                                motion.sprite.setResource(motionSprite);
                            }

                            motionSprite.dlcGuid = Guid.Empty;

                            catalog.addItem(motionSprite, Catalog.OVERWRITE_RULES.ID);

                            insertToList(romNode.Nodes, motionSprite);
                        }
                    }

                    treeView_effectList.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Acts only when the tree has focus and exactly one node is selected. A motion is cloned
        /// into its own set just after itself. A set is cloned with clones of all its sprites.
        /// </summary>
        private void doDuplicate()
        {
            if (treeView_effectList.Focused
               && treeView_effectList.SelectedNodes.Count == 1
               && treeView_effectList.SelectedNode != null)
            {
                var treeNode = treeView_effectList.SelectedNode;
                // Target position for the clone: right after the original node.
                var pasteIndex = treeNode.Index + 1;
                var tag = SBTreeView.getNodeTag(treeNode);
                var spriteSet = tag as NSpriteSet;
                var sprite = tag as NSprite;
                // A selected motion switches to its parent set, keeping `sprite` set so the motion
                // branch below is taken.
                if (sprite != null)
                {
                    treeNode = treeNode.Parent;
                    spriteSet = SBTreeView.getNodeTag(treeNode) as NSpriteSet;
                }

                if (spriteSet != null)
                {
                    TreeNode newNode = null;
                    treeView_effectList.BeginUpdate();

                    var isSystemSpriteSet = isSystemResource(spriteSet);
                    List<RomItem> romItems = new List<RomItem>();
                    if (sprite != null)
                    {
                        // Motions of a system set are not duplicated. The tree update still ends
                        // and the selection is cleared.
                        if (!isSystemSpriteSet)
                        {
                            // スプライトセットに同じエフェクトの別モーションとして追加
                            using (var stream = new MemoryStream())
                            {
                                using (var writer = new BinaryWriter(stream))
                                {
                                    // エフェクトを複製
                                    sprite.save(writer);
                                    stream.Seek(0, SeekOrigin.Begin);
                                    using (var reader = new BinaryReader(stream))
                                    {
                                        sprite = new NSprite();
                                        // The guid the new NSprite was built with is put back
                                        // after load, so the copy does not carry the original's
                                        // guid.
                                        var guId = sprite.guId;
                                        sprite.load(reader);
                                        sprite.guId = guId;
                                        sprite.dlcGuid = Guid.Empty;
                                    }
                                }
                            }

                            foreach (NSpriteSet.Motion motion in spriteSet.motions)
                            {
                                romItems.Add(motion.sprite.getResource(null));
                            }
                            // セットへ登録
                            NSpriteSet.Motion newMotion = new NSpriteSet.Motion();
                            // The clone gets a name unique within the set and is inserted after
                            // the original, or appended when that index is past the end.
                            newMotion.name = sprite.name = Util.CreateNewName(romItems, sprite.name);
                            newMotion.sprite.setResource(sprite);
                            if (pasteIndex == -1 || pasteIndex >= spriteSet.motions.Count)
                                spriteSet.motions.Add(newMotion);
                            else
                                spriteSet.motions.Insert(pasteIndex, newMotion);

                            catalog.addItem(sprite, Catalog.OVERWRITE_RULES.ID);
                            newNode = insertToList(treeNode.Nodes, sprite, pasteIndex);
                        }
                    }
                    else
                    {
                        var folderNodes = treeView_effectList.Nodes;
                        Folder folder = catalog.getRootFolderFromSignature(4399, false);
                        Folder folderParent = folder; // システム
                        int childAddIndex = -1;
                        // A system set's copy goes to the end of the root folder and of the tree.
                        // Any other set is placed right after the original in its own parent
                        // folder.
                        if (isSystemSpriteSet)
                        {
                            // システムだとTreeNodeのIndexを特定する処理はなくていい
                            pasteIndex = -1; //末尾に追加
                        }
                        else
                        {
                            // エフェクトの中身のツリー位置にあわせてTreeNodeのIndex,モデルのIndexの両方を特定する
                            folderParent = getParentFolder(folder, spriteSet);
                            // Example: parent children [S1, S2, S3]; duplicating S2 gives 2, so
                            // the copy lands between S2 and S3.
                            childAddIndex = folderParent.Childs.FindIndex(x => x == spriteSet) + 1;
                        }

                        //スプライトセットの追加
                        foreach (TreeNode n in folderNodes)
                        {
                            // Names of every top-level set feed CreateNewName so the copy's name
                            // is unique among them.
                            var spriteSet_ = SBTreeView.getNodeTag(n) as NSpriteSet;
                            if (spriteSet_ != null)
                            {
                                romItems.Add(spriteSet_);
                            }
                        }
                        using (var stream = new MemoryStream())
                        {
                            using (var writer = new BinaryWriter(stream))
                            {
                                // エフェクトを複製
                                spriteSet.save(writer);
                                stream.Seek(0, SeekOrigin.Begin);
                                using (var reader = new BinaryReader(stream))
                                {
                                    spriteSet = new NSpriteSet();
                                    var guId = spriteSet.guId;
                                    spriteSet.load(reader);
                                    spriteSet.guId = guId;
                                    spriteSet.dlcGuid = Guid.Empty;
                                    spriteSet.name = Util.CreateNewName(romItems, spriteSet.name);
                                }
                            }
                        }
                        catalog.addItem(spriteSet, Catalog.OVERWRITE_RULES.ID);

                        // -1 (system set) or an index past the end appends through AddChild.
                        // Otherwise the copy is inserted directly, and ids and Parent are fixed by
                        // hand.
                        if (childAddIndex == -1 || childAddIndex >= folderParent.Childs.Count)
                        {
                            folderParent.AddChild(spriteSet, false);
                        }
                        else
                        {
                            folderParent.Childs.Insert(childAddIndex, spriteSet);
                            folderParent.UpdateChildIds();
                            spriteSet.Parent = folderParent;
                        }
                        newNode = insertToList(folderNodes, spriteSet, pasteIndex);

                        //リソースの追加
                        foreach (NSpriteSet.Motion motion in spriteSet.motions)
                        {
                            // After the set is reloaded, its motions still reference the original
                            // sprites. Each original is fetched, cloned with a fresh guid and the
                            // motion is repointed, so the two sets share no sprite.
                            sprite = catalog.getItemFromGuid(motion.sprite.guid, false) as NSprite;
                            if (sprite != null)
                            {
                                // guIdは重複しないようにしてあげる
                                using (var stream = new MemoryStream())
                                {
                                    using (var writer = new BinaryWriter(stream))
                                    {
                                        sprite.save(writer);
                                        stream.Seek(0, SeekOrigin.Begin);
                                        using (var reader = new BinaryReader(stream))
                                        {
                                            sprite = new NSprite();
                                            var guId = sprite.guId;
                                            sprite.load(reader);
                                            sprite.guId = guId;
                                            sprite.dlcGuid = Guid.Empty;
                                        }
                                    }
                                }

                                motion.sprite.setResource(sprite);
                                catalog.addItem(sprite, Catalog.OVERWRITE_RULES.ID);

                                insertToList(newNode.Nodes, sprite);
                            }
                        }
                    }

                    treeView_effectList.EndUpdate();
                    // The new node becomes the only selection. When nothing was created, `newNode`
                    // is null.
                    treeView_effectList.clearSelected();
                    treeView_effectList.SelectedNode = newNode;
                }
            }
        }
        /// <summary>
        /// Depth-first search for the folder that directly contains `spriteSet`. It returns null
        /// when the set is not under `parentFolder`.
        /// </summary>
        private Folder getParentFolder(Folder parentFolder, NSpriteSet spriteSet)
        {
            foreach (RomItem child in parentFolder.Childs)
            {
                var folder_ = child as Folder;
                if (folder_ != null)
                {
                    //フォルダなら再帰的にたどる
                    folder_ = getParentFolder(folder_/*ここの階層を確認しに行く*/, spriteSet);
                    if (folder_ == null)
                        continue;

                    return folder_;
                }
                else if (child == spriteSet)
                {
                    //Romなら探してるものと一致しているか確認する
                    return parentFolder;
                }
            }
            return null;
        }

        private TreeNode insertToList(TreeNodeCollection inNodes, RomItem inRom, int index = -1)
        {
            // Tree colours are copied onto the node so DrawNode finds non-empty node colours.
            var addNode = new TreeNode(inRom.name);

            addNode.ForeColor = this.treeView_effectList.ForeColor;
            addNode.BackColor = this.treeView_effectList.BackColor;
            SBTreeView.setNodeTag(addNode, inRom);
            // -1, or any index at or past the count, appends.
            if (index == -1 || index >= inNodes.Count)
                inNodes.Add(addNode);
            else
                inNodes.Insert(index, addNode);

            return addNode;
        }

        // リネーム
        private void toolStripMenuItem_rename_Click(object sender, EventArgs e)
        {
            // BeforeLabelEdit cancels the edit for system resources.
            if (treeView_effectList.SelectedNode != null)
                treeView_effectList.SelectedNode.BeginEdit();
        }

        // コンテキストメニュー開く前に
        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Rebuilds the enabled state each time the menu opens, using the same paste rule as
            // UpdateEnabledToolButton.
            ToolStripMenuItem_cut.Enabled = ToolStripMenuItem_copy.Enabled = treeView_effectList.SelectedNodes.Count > 0;

            var tag = SBTreeView.getNodeTag(treeView_effectList.SelectedNode);
            var matched = false;
            if (CopyInfo.isMatchedCurrentTypeAndClipboard(4399, true))
            {
                matched = tag is NSprite ? false /*ひとつだけ*/ : true;
            }
            else if (CopyInfo.isMatchedCurrentTypeAndClipboard(4398, true))
            {
                matched = (tag is NSpriteSet) || (tag is NSprite);
            }

            ToolStripMenuItem_paste.Enabled = matched;
            // Rename is disabled for system resources, matching the cancel in BeforeLabelEdit.
            toolStripMenuItem_rename.Enabled = !isSystemResource(treeView_effectList.SelectedNode);
        }

        // リネームを開始した時
        private void treeView_effectList_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (isSystemResource(e.Node))
            {
                e.CancelEdit = true;
                return;
            }
            // DrawNode draws label text only while the context menu is enabled, so the node's text
            // is hidden while its edit box is open.
            contextMenuStrip.Enabled = false;
        }

        // リネームを確定した時
        private void treeView_effectList_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // Re-enabled first so the text is drawn again even when the edit is cancelled.
            contextMenuStrip.Enabled = true;
            if (e.CancelEdit) return;

            // A null label means the text was not changed.
            if (e.Label == null) return;

            RomItem rom = SBTreeView.getNodeTag(e.Node) as RomItem;

            // Any node other than the current set is treated as a motion of that set. A name
            // already used by another of its motions is rejected. Example: with motions "Run" and
            // "Walk", renaming "Run" to "Walk" is refused, while leaving it as "Run" passes
            // because it equals the current name.
            if (e.Node != currentSet)
            {
                NSpriteSet set = SBTreeView.getNodeTag(currentSet) as NSpriteSet;
                if (rom.name != e.Label
                    && (set.motions.ConvertAll(new Converter<NSpriteSet.Motion, string>(motion => motion.name)).Contains(e.Label)))
                {
                    e.CancelEdit = true;
                    MessageBox.Show(this, Properties.Resources.str_Error_ExistName, Properties.Resources.str_Caution, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                // The motion whose sprite is this rom takes the new name, and the panel's tab
                // follows.
                NSpriteSet.Motion motion_ = set.motions.FirstOrDefault(x => x.sprite.guid == rom.guId);
                if (motion_ != null)
                    motion_.name = e.Label;
                currentPanel.setTabName(e.Label);
            }

            // The rom gets the label in every case that reaches here. The tree node takes the
            // label itself because the edit was not cancelled.
            rom.name = e.Label;
        }

        #region copyCsvpack
        /// <summary>
        /// csvをエクスポート
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripButton_exportCsv_Click(object sender, EventArgs e)
        {
            // One handler serves both export buttons. toolStripButton_exportCsv writes the selected
            // motion; the other writes every sprite in the catalog into the chosen folder, named
            // after each sprite.
            if (sender == toolStripButton_exportCsv)
            {
                var sprite = SBTreeView.getNodeTag(treeView_effectList.SelectedNode) as NSprite;
                if (sprite == null)
                {
                    return;
                }

                using (var dialog = new SaveFileDialog())
                {
                    dialog.AddExtension = true;
                    // The second filter entry allows any file; its label text is shown as written.
                    dialog.Filter = "CSV(*.csv)|*.csv|すべてのファイル(*.*)|*.*";
                    dialog.DefaultExt = ".csv";
                    dialog.FileName = sprite.name;
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        string data = sprite.saveToCsv(catalog);
                        // Encoding.ASCII writes any character outside ASCII as '?'.
                        using (StreamWriter stream = new StreamWriter(dialog.FileName, false, Encoding.ASCII))
                        {
                            stream.Write(data);
                            stream.Close();
                        }
                    }
                }
            }
            else
            {
                using (var dialog = new FolderBrowserDialog())
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // Covers every NSprite in the catalog, not only those shown in this tool's
                        // sets.
                        List<NSprite> sprites = catalog.getFilteredItemList(typeof(NSprite)).Cast<NSprite>().ToList();
                        // Motions of different sets can share a name. A name this export has
                        // already written is numbered, so no file overwrites another.
                        var fileNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        foreach (NSprite sprite in sprites)
                        {
                            string data = sprite.saveToCsv(catalog);
                            string fileName = sprite.name;
                            // Example: three sprites named "Hit" are written as "Hit", "Hit (2)"
                            // and "Hit (3)". Case is ignored, so a later "hit" also gets a number.
                            for (int i = 2; !fileNames.Add(fileName); i++)
                                fileName = sprite.name + " (" + i + ")";
                            using (StreamWriter stream = new StreamWriter(dialog.SelectedPath + "\\" + fileName + ".csv", false, Encoding.ASCII))
                            {
                                stream.Write(data);
                                stream.Close();
                            }
                        }
                    }
                }

            }
        }
        #endregion copyCsvpack

        private void EffectTool_OnOK(object sender, EventArgs e)
        {
            // An OK result makes FormClosing skip the restore.
            DialogResult = DialogResult.OK;
            // Flushes the last edited rom into the thumbnail queue before the form closes.
            SetUpdateRom(null);
        }

        /// <summary>
        /// 保存
        /// </summary>
        private void EffectTool_OnApply(object sender, EventArgs e)
        {
            // Focus is taken first, then the baseline is reset so a later Cancel restores to this
            // point.
            this.Focus();
            addedRom.Clear();
            // The old snapshot is closed before createBackUp replaces the field.
            backup.Close();
            createBackUp();
            EnableApplyButton = false;
        }

        private List<RomItem> getRomList()
        {
            // Sets first, then sprites. createBackUp's dictionary keys follow this order.
            List<RomItem> list = catalog.getFilteredItemList(typeof(NSpriteSet));
            list.AddRange(catalog.getFilteredItemList(typeof(NSprite)));
            return list;
        }
        private List<Folder> getFolderList()
        {
            List<Folder> list = new List<Folder>();
            foreach (Folder folder in catalog.getFilteredItemList(typeof(Folder)))
            {
                // Only folders of signature 4399 are part of this tool's state.
                if (folder.Signature == 4399)
                    list.Add(folder);
            }

            return list;
        }

        /// <summary>
        /// Nodeの初期化処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeView_effectList_InitializeNodeId(object sender, SBTreeViewInitializeNodeEventArgs e)
        {
            // Nodes without a RomItem tag keep the defaults.
            RomItem rom = SBTreeView.getNodeTag(e.Node) as RomItem;
            if (rom != null)
            {
                //オリジナルがないnode自体を判別するために一意のid(RomItemのguid)を設定
                e.Id = rom.guId;
                {
                    // Sets are created collapsed, and motions are marked as leaves.
                    if (rom is NSpriteSet)
                        e.IsInitializeExpand = false;
                    else
                        e.IsLeaf = true;
                }
            }
        }

        private void EffectTool_Deactivate(object sender, EventArgs e)
        {
            // Repaints the selected list item when the form loses activation.
            Util.InvalidateSelectedListItem(sbListView1);
        }

        private void sbListView1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Hit-tests items by their bounds. The first item under the cursor selects its tree
            // node, which runs AfterSelect and opens the motion in the panel.
            foreach (SBThumbnailListViewItem item in sbListView1.Items)
            {
                if (item.Bounds.Contains(e.Location))
                {
                    TreeNode node = TreeViewHelper.findNode(this.treeView_effectList, item.Tag as RomItem);
                    if (node == null)
                        break;

                    this.treeView_effectList.SelectedNode = node;
                    break;
                }
            }
        }

        private void sbListView1_KeyDown(object sender, KeyEventArgs e)
        {
            Util.InvalidateSelectedListItem(sender as SBThumbnailListView, e);
        }

        private void sbListView1_Leave(object sender, EventArgs e)
        {
            Util.InvalidateSelectedListItem(sender as SBThumbnailListView);
        }

        private void sbListView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Collects the selected roms only to caption the preview bar.
            List<RomItem> deleteRomList = new List<RomItem>(sbListView1.SelectedItems.Count);
            foreach (var item in this.sbListView1.SelectedItems)
            {
                var rom = ((ListViewItem)item).Tag as RomItem;
                if (rom != null)
                {
                    deleteRomList.Add(rom);
                }
            }
            Util.InvalidateSelectedListItem(sbListView1);
            switch (deleteRomList.Count)
            {
                // No selection clears the caption, one item shows its name, and more show the
                // formatted count.
                case 0: this.sbCaptionBar_folder_preview.Text = ""; break;
                case 1: this.sbCaptionBar_folder_preview.Text = deleteRomList[0].Name; break;
                default: this.sbCaptionBar_folder_preview.Text = string.Format(Properties.Resources.str_selectResourceItems, deleteRomList.Count); break;
            }
        }

        private void InvalidateFolderListView(RomItem inRomItem)
        {
            // Called from the background worker. Invoke runs this on the UI thread and waits for
            // it before returning.
            if (InvokeRequired)
            {
                Invoke(new Action(() =>
                {
                    InvalidateFolderListView(inRomItem);
                }));
                return;
            }
            foreach (SBThumbnailListViewItem item in sbListView1.Items)
            {
                if (item.Tag == inRomItem)
                {
                    // Repaints only the item showing this rom.
                    sbListView1.Invalidate(item.Bounds);
                    break;
                }
            }
            foreach (var eachNode in TreeViewHelper.ParseNodes(treeView_effectList.Nodes))
            {
                var rom = SBTreeView.getNodeTag(eachNode) as RomItem;
                if (rom != null && inRomItem == rom)
                {
                    // Repaints a full-width strip of the node's row, not just its text bounds,
                    // because DrawNode paints the icon to the left of the node bounds. Update
                    // paints it immediately.
                    Rectangle insertRect = new Rectangle();
                    insertRect.X = 0;
                    insertRect.Y = eachNode.Bounds.Y;
                    insertRect.Width = treeView_effectList.Width;
                    insertRect.Height = eachNode.Bounds.Height;

                    treeView_effectList.Invalidate(insertRect);
                    treeView_effectList.Update();
                    break;
                }
            }
        }
        /// <summary>
        /// Runs until CancelAsync is called. It takes the front of the queue, asks the rom for its
        /// thumbnail, polls every 1 ms until the status is Success or Fail, then builds an image at
        /// the list's icon size and repaints. Exceptions are logged and the loop goes on.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            while (!backgroundWorker1.CancellationPending)
            {
                try
                {
                    if (createRomThumbnailList.Count > 0)
                    {
                        var rom = createRomThumbnailList[0];
                        createRomThumbnailList.Remove(rom);

                        // Null entries queued by SetUpdateRom are dropped here.
                        if (rom == null)
                            continue;

                        rom.getThumbnail(() => { }, out bool isQueueing);
                        while (rom.ThumbnailStatus != ThumbnailStatusType.Success &
                               rom.ThumbnailStatus != ThumbnailStatusType.Fail)
                        {
                            Thread.Sleep(1);
                            // Leaving the poll on cancel also skips CreateThumbnail below.
                            if (backgroundWorker1.CancellationPending)
                                break;
                        }
                        if (!backgroundWorker1.CancellationPending && Util.CreateThumbnail(rom, this.sbListView1.LargeImageList.ImageSize) != null)
                        {
                            this.InvalidateFolderListView(rom);
                        }
                    }
                    // Pauses between queue entries, including when the queue is empty.
                    Thread.Sleep(100);
                }
                catch (Exception ex)
                {
                    Logger.Put(ex.Message + " / " + ex.StackTrace);
                }
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Paints every node itself: background, thumbnail icon, dotted branch lines, then text. It
        /// also queues missing thumbnails for the background worker.
        /// </summary>
        private void treeView_effectList_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            var treeView = sender as SBTreeView;
            var g = e.Graphics;
            // A zero-size row has nothing to paint.
            if (e.Bounds.Width == 0 || e.Bounds.Height == 0)
            {
                return;
            }
            var highlightForeColor = ControlUtils.DefaultHighlightForeColor;
            var highlightBackColor = ControlUtils.DefaultHighlightBackColor;

            var foreColor = e.Node.ForeColor.IsEmpty ? this.ForeColor : e.Node.ForeColor;
            var backColor = e.Node.BackColor.IsEmpty ? treeView.BackColor : e.Node.BackColor;

            // Selected rows get the highlight background. A node whose own back colour equals the
            // highlight is also treated as selected.
            backColor = (e.State & TreeNodeStates.Selected) == 0 ? backColor : highlightBackColor; //選択状態は色変えする

            var isSelected = (e.State & TreeNodeStates.Selected) != 0 || backColor == highlightBackColor;
            HsvColor.ResetAdjustColorValueParam();
            using (var backBrush = new SolidBrush(backColor))
            {
                e.Graphics.FillRectangle(backBrush, e.Bounds);
            }
            // A square as wide as the row's height, just left of the node's bounds. The icon is
            // drawn there.
            var rect = new Rectangle(e.Node.Bounds.Left - e.Node.Bounds.Height, e.Node.Bounds.Top, e.Node.Bounds.Height, e.Node.Bounds.Height);

            Image itemImage = null;
            var rom = SBTreeView.getNodeTag(e.Node) as RomItem;
            if (rom != null)
            {
                // If no thumbnail is ready, the rom is queued once and the loading image is drawn
                // for now.
                itemImage = Util.GetThumbnail(rom, this.sbListView1.LargeImageList.ImageSize);
                if (itemImage == null && !createRomThumbnailList.Contains(rom))
                    createRomThumbnailList.Add(rom);
            }
            var imageRect = rect;
            // Centres the image-list-sized icon in the square. Example: ItemHeight 32 and a 24×24
            // image list with Bounds.Left 40 give a square from x 8 to 40 and an icon at x 12, 4
            // px down.
            imageRect.X += (rect.Width - treeView.ImageList.ImageSize.Width) / 2;
            imageRect.Y += (rect.Height - treeView.ImageList.ImageSize.Height) / 2;
            imageRect.Width = treeView.ImageList.ImageSize.Width;
            imageRect.Height = treeView.ImageList.ImageSize.Height;
            e.Graphics.DrawImage(itemImage ?? Yukar.Tool.Util.GetLoadingThumbnail(), imageRect);

            if (e.Node.Parent != null)
            {
                using (var p = new Pen(Color.DarkGray, 1))
                {
                    p.DashStyle = DashStyle.Dot;

                    // The horizontal branch starts half a row left of the icon. Example: rect.X 8
                    // and height 32 give branchX -8.
                    int branchX = rect.X - e.Bounds.Height / 2;
                    int branchY = rect.Y + e.Bounds.Height / 2;

                    e.Graphics.DrawLine(p, branchX, branchY, (rect.X - 1), branchY);

                    // The last sibling gets only the upper half of the vertical line, and other
                    // siblings get the full height.
                    if (e.Node.NextNode == null)
                        e.Graphics.DrawLine(p, branchX, (rect.Y), branchX, branchY);
                    else
                        e.Graphics.DrawLine(p, branchX, (rect.Y), branchX, rect.Bottom);

                    // Ancestors below the top level that have later siblings get a vertical line
                    // through this row.
                    for (var parent = e.Node.Parent; parent != null && parent.Parent != null; parent = parent.Parent)
                    {
                        if (parent.NextNode != null)
                        {
                            branchX = parent.Bounds.Left - e.Bounds.Height - e.Bounds.Height / 2;
                            g.DrawLine(p, branchX, e.Bounds.Y, branchX, e.Bounds.Bottom);
                        }
                    }
                }
            }

            // Text is skipped while a label edit disables the context menu. The system colour
            // applies first, and selection overrides it with the highlight colour.
            if (contextMenuStrip.Enabled)
            {
                foreColor = isSystemResource(rom as ResourceItem) ? systemProjectColor : foreColor;
                foreColor = isSelected ? highlightForeColor : foreColor;
                TextRenderer.DrawText(e.Graphics, e.Node.Text, this.Font, e.Node.Bounds, foreColor);
            }
            e.DrawDefault = false;
        }
        /// <summary>
        /// Supplies list thumbnails and queues any not yet made, as DrawNode does for the tree.
        /// </summary>
        private void sbListView1_GetThumbnailImage(object sender, SBThumbnailListViewGetThumbnailEventArgs e)
        {
            var rom = ((ListViewItem)e.Item).Tag as RomItem;
            if (rom != null)
            {
                e.ThumbnailImage = Util.GetThumbnail(rom, this.sbListView1.LargeImageList.ImageSize);
                if (e.ThumbnailImage == null && !createRomThumbnailList.Contains(rom))
                    createRomThumbnailList.Add(rom);
            }
        }

        private void captionBar_mapList_SearchTextChanged(SBCaptionBar obj)
        {
            // Setting the tree's search text makes it filter nodes through ItsTargetNode.
            treeView_effectList.SearchText = obj.SearchText;
        }

        private void ParseSearchText(string inSearchText, List<string> keywords, List<string> tags)
        {
            // Separators are comma, space and their full-width forms. Tokens starting with '#' or
            // its full-width form become tags, with the mark kept, and everything is upper-cased.
            // Example: "fire #Hit" gives keywords ["FIRE"] and tags ["#HIT"].
            char[] seps = { ',', '，', ' ', '　' };
            string[] ss = inSearchText.Split(seps, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in ss)
            {
                if (s[0] == '#' || s[0] == '＃')
                {
                    tags.Add(s.ToUpper());
                }
                else
                {
                    keywords.Add(s.ToUpper());
                }
            }
        }

        /// <summary>
        /// ノード探索
        /// </summary>
        /// <param name="inNode"></param>
        /// <param name="inSearchText"></param>
        /// <returns></returns>
        private bool ItsTargetNode(TreeNode inNode, string inSearchText)
        {
            List<string> tags = new List<string>();
            List<string> keywords = new List<string>();
            ParseSearchText(inSearchText, keywords, tags);

            var text = inNode.Text;
            foreach (var keyword in keywords)
            {
                // Example: keyword "FIRE" matches a node named "Fireball".
                if (text.ToUpper().IndexOf(keyword) != -1)
                {
                    return true;
                }
            }

            //TreeNodeはファイル名のみがあるので親のSPriteを取る
            var tag = SBTreeView.getNodeTag(inNode);
            if (tag is NSprite && inNode.Parent != null)
            {
                tag = SBTreeView.getNodeTag(inNode.Parent);
            }

            //タグの検索
            var sprite = tag as NSpriteSet;
            if (sprite != null)
            {
                foreach (var tag_ in tags)
                {
                    // The tag keeps its leading mark, so the set's tags text must contain it too.
                    if (sprite.tags.ToUpper().IndexOf(tag_) != -1)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void toolStripMenuItem_duplicate_Click(object sender, EventArgs e)
        {
            // Same action as Ctrl+D, including its need for tree focus and a single selection.
            doDuplicate();
        }
    }

}
