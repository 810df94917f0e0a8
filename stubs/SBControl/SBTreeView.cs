// Stand-in for the host's tree views (SBControl.SBTreeView, SBControl.MultiSelectTreeView), which
// can't be had here: node tags in TreeNode.Tag, Ctrl/Shift multi-selection, expand state kept per
// node id across rebuilds (for the status manager's Guid), and search filtering through NodeCheck.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SBControl.Util;

namespace SBControl
{
    public class SBTreeView : TreeView
    {
        public static object getNodeTag(TreeNode node)
        {
            return node?.Tag;
        }

        public static void setNodeTag(TreeNode node, object tag)
        {
            if (node != null)
                node.Tag = tag;
        }
    }

    public delegate void SBTreeViewInitializeNodeIdEventHandler(object sender, SBTreeViewInitializeNodeEventArgs e);

    public class SBTreeViewInitializeNodeEventArgs : EventArgs
    {
        public SBTreeViewInitializeNodeEventArgs(TreeNode node)
        {
            Node = node;
        }

        public TreeNode Node { get; }
        public Guid Id { get; set; }
        public bool IsInitializeExpand { get; set; } = true;
        public bool IsLeaf { get; set; }
    }

    public class MultiSelectTreeView : SBTreeView, ISupportInitialize
    {
        // Expand states by status-manager id, then node id; they outlive the window.
        static readonly Dictionary<Guid, Dictionary<Guid, bool>> expandStates = new Dictionary<Guid, Dictionary<Guid, bool>>();

        class Entry
        {
            public TreeNode Node;
            public List<Entry> Children;
        }

        Dictionary<Guid, bool> expandState = new Dictionary<Guid, bool>();
        HashSet<TreeNode> initialized = new HashSet<TreeNode>();
        Keys selectKeys;
        TreeNode anchor;
        string searchText = "";
        List<Entry> fullTree;
        List<TreeNode> shownNodes;
        HashSet<TreeNode> matches;

        public MultiSelectTreeView()
        {
            // Mono's TreeView makes the args that TreeNode.EndEdit(true) uses on the first label
            // edit only, so ending an edit before any would throw; they are made up front.
            typeof(TreeView).GetField("edit_args", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                ?.SetValue(this, new NodeLabelEditEventArgs(null));
        }

        public List<TreeNode> SelectedNodes { get; } = new List<TreeNode>();
        public Func<TreeNode, string, bool> NodeCheck { get; set; }
        public bool IgnoreNotifyOnEditListMethods { get; set; }
        public bool IncludeResultNodesParentToSearchResult { get; set; }
        public event SBTreeViewInitializeNodeIdEventHandler InitializeNodeId;

        public object SelectedTag
        {
            get { return getNodeTag(SelectedNode); }
            set
            {
                var node = value == null ? null : ParseAllNodes().FirstOrDefault(n => n.Tag == value);
                if (node != null)
                    SelectedNode = node;
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void SetupFolderStatusManager(Guid id)
        {
            if (!expandStates.TryGetValue(id, out expandState))
                expandStates[id] = expandState = new Dictionary<Guid, bool>();
        }

        public IEnumerable<TreeNode> ParseAllNodes()
        {
            return Parse(Nodes);
        }

        static IEnumerable<TreeNode> Parse(TreeNodeCollection nodes)
        {
            foreach (TreeNode n in nodes)
            {
                yield return n;
                foreach (var c in Parse(n.Nodes))
                    yield return c;
            }
        }

        public void clearSelected()
        {
            foreach (var n in SelectedNodes)
                Mark(n, false);
            SelectedNodes.Clear();
        }

        static void Mark(TreeNode node, bool selected)
        {
            node.BackColor = selected ? ControlUtils.DefaultHighlightBackColor : Color.Empty;
            node.ForeColor = selected ? ControlUtils.DefaultHighlightForeColor : Color.Empty;
        }

        void AddSelected(TreeNode node)
        {
            if (!SelectedNodes.Contains(node))
                SelectedNodes.Add(node);
            Mark(node, true);
        }

        // Mono starts a label edit as soon as a selected node is pressed. As on .NET, it starts
        // only after a click on it that neither drags nor double-clicks.
        bool pressing;
        TreeNode editPending;
        Timer editTimer;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            editPending = null;
            pressing = true;
            try { base.OnMouseDown(e); }
            finally { pressing = false; }
        }

        protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            if (pressing)
            {
                e.CancelEdit = true;
                editPending = e.Node;
                return;
            }
            base.OnBeforeLabelEdit(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (editPending == null || e.Clicks > 1)
                return;
            if (editTimer == null)
            {
                editTimer = new Timer { Interval = 500 };
                editTimer.Tick += (s, a) =>
                {
                    editTimer.Stop();
                    if (editPending != null && editPending == SelectedNode)
                        editPending.BeginEdit();
                    editPending = null;
                };
            }
            editTimer.Start();
        }

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            editPending = null;
            base.OnItemDrag(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            editPending = null;
            base.OnMouseDoubleClick(e);
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            // Only mouse clicks extend the selection; selection set by code is single.
            selectKeys = e.Action == TreeViewAction.ByMouse ? ModifierKeys : Keys.None;
            if ((selectKeys & Keys.Control) != 0 && SelectedNodes.Contains(e.Node) && SelectedNodes.Count > 1)
            {
                // Ctrl+click on a selected node drops it and keeps the current node.
                SelectedNodes.Remove(e.Node);
                Mark(e.Node, false);
                e.Cancel = true;
                return;
            }
            base.OnBeforeSelect(e);
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            if (e.Node != null)
            {
                if ((selectKeys & Keys.Shift) != 0 && anchor != null && anchor.TreeView == this)
                {
                    clearSelected();
                    var visible = ParseAllNodes().Where(IsShown).ToList();
                    int a = visible.IndexOf(anchor), b = visible.IndexOf(e.Node);
                    for (int i = Math.Min(a, b); i <= Math.Max(a, b) && i >= 0; i++)
                        AddSelected(visible[i]);
                    AddSelected(e.Node);
                }
                else
                {
                    if ((selectKeys & Keys.Control) == 0)
                        clearSelected();
                    AddSelected(e.Node);
                    anchor = e.Node;
                }
            }
            selectKeys = Keys.None;
            base.OnAfterSelect(e);
        }

        static bool IsShown(TreeNode node)
        {
            for (var p = node.Parent; p != null; p = p.Parent)
                if (!p.IsExpanded)
                    return false;
            return true;
        }

        /// <summary>Ends an update; nodes seen for the first time get their id and expand state.</summary>
        public new void EndUpdate()
        {
            base.EndUpdate();
            var all = ParseAllNodes().ToList();
            foreach (var node in all)
            {
                if (initialized.Contains(node))
                    continue;
                var e = RaiseInitializeNodeId(node);
                if (e.IsLeaf || node.Nodes.Count == 0)
                    continue;
                bool expand;
                if (!(e.Id != Guid.Empty && expandState.TryGetValue(e.Id, out expand)))
                    expand = e.IsInitializeExpand;
                if (expand)
                    node.Expand();
                else
                    node.Collapse();
            }
            initialized = new HashSet<TreeNode>(all);
        }

        SBTreeViewInitializeNodeEventArgs RaiseInitializeNodeId(TreeNode node)
        {
            var e = new SBTreeViewInitializeNodeEventArgs(node);
            InitializeNodeId?.Invoke(this, e);
            return e;
        }

        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            RememberExpand(e.Node);
            base.OnAfterExpand(e);
        }

        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            RememberExpand(e.Node);
            base.OnAfterCollapse(e);
        }

        void RememberExpand(TreeNode node)
        {
            var id = node == null || fullTree != null ? Guid.Empty : RaiseInitializeNodeId(node).Id;
            if (id != Guid.Empty)
                expandState[id] = node.IsExpanded;
        }

        /// <summary>Shows only the nodes NodeCheck accepts (and their parents when asked); empty shows all.</summary>
        public string SearchText
        {
            get { return searchText; }
            set
            {
                value = value ?? "";
                if (value == searchText)
                    return;
                searchText = value;
                ApplySearch();
            }
        }

        void ApplySearch()
        {
            // The full tree is taken again when the shown one was changed since the last filter.
            if (fullTree == null || !ParseAllNodes().SequenceEqual(shownNodes))
                fullTree = Capture(Nodes);
            BeginUpdate();
            Nodes.Clear();
            Detach(fullTree);
            Restore(Nodes, fullTree);
            if (searchText.Length == 0)
            {
                fullTree = null;
            }
            else
            {
                // Nodes are checked in the whole tree, as NodeCheck may look at their parents.
                matches = new HashSet<TreeNode>(ParseAllNodes().Where(n => NodeCheck != null ? NodeCheck(n, searchText)
                    : n.Text.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0));
                Nodes.Clear();
                Detach(fullTree);
                Filter(Nodes, fullTree);
                ExpandAll();
            }
            base.EndUpdate();
            shownNodes = ParseAllNodes().ToList();
            foreach (var n in SelectedNodes.Where(n => n.TreeView != this).ToList())
            {
                SelectedNodes.Remove(n);
                Mark(n, false);
            }
        }

        static List<Entry> Capture(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().Select(n => new Entry { Node = n, Children = Capture(n.Nodes) }).ToList();
        }

        static void Detach(List<Entry> entries)
        {
            foreach (var e in entries)
            {
                e.Node.Nodes.Clear();
                Detach(e.Children);
            }
        }

        static void Restore(TreeNodeCollection into, List<Entry> entries)
        {
            foreach (var e in entries)
            {
                into.Add(e.Node);
                Restore(e.Node.Nodes, e.Children);
            }
        }

        bool Filter(TreeNodeCollection into, List<Entry> entries)
        {
            bool any = false;
            foreach (var e in entries)
            {
                bool self = matches.Contains(e.Node);
                if (self)
                    into.Add(e.Node);
                bool children = Filter(self || IncludeResultNodesParentToSearchResult ? e.Node.Nodes : into, e.Children);
                if (!self && children && IncludeResultNodesParentToSearchResult)
                    into.Add(e.Node);
                any |= self || children;
            }
            return any;
        }
    }
}
