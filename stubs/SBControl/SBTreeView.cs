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
            public bool Expanded;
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
        bool pressing, pressSelect;
        TreeNode editPending, pressHandled;
        Timer editTimer;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            editPending = null;
            pressing = true;
            try { base.OnMouseDown(e); }
            finally { pressing = false; }
            // Mono selects on the release; a multi-select tree selects the node pressed, so a drag
            // that starts on a node that isn't selected moves that node, and Ctrl+press on a
            // selected node drops it. Mono's release then selects the node pressed again, which is
            // passed over, so one Ctrl+click toggles the node once.
            var pressed = GetNodeAt(e.Location);
            pressHandled = null;
            if (e.Button != MouseButtons.Left || pressed == null)
                return;
            if (!SelectedNodes.Contains(pressed))
                SelectOnPress(pressed);
            else if ((ModifierKeys & Keys.Control) != 0 && SelectedNodes.Count > 1)
            {
                SelectedNodes.Remove(pressed);
                Mark(pressed, false);
                // The current node moves to one still selected, as Mono draws the current node selected.
                if (SelectedNode == pressed)
                    SelectOnPress(SelectedNodes.Last());
            }
            else
                return;
            pressHandled = pressed;
        }

        void SelectOnPress(TreeNode node)
        {
            pressSelect = true;
            try { SelectedNode = node; }
            finally { pressSelect = false; }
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
            if (filtering)
                return;
            // Only mouse clicks extend the selection; selection set by code is single.
            selectKeys = e.Action == TreeViewAction.ByMouse || pressSelect ? ModifierKeys : Keys.None;
            if (e.Action == TreeViewAction.ByMouse && e.Node == pressHandled)
            {
                pressHandled = null;
                e.Cancel = true;
                return;
            }
            base.OnBeforeSelect(e);
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            if (filtering)
                return;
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

        // Mono moves the selection to another node while the nodes are cleared; the selection
        // is kept over a filter instead, and no selection events are raised meanwhile.
        bool filtering;

        void ApplySearch()
        {
            var selected = SelectedNode;
            filtering = true;
            // Without a filter the shown tree is the whole. Under one, the edits made to the shown
            // nodes since are merged into the whole, where the hidden nodes keep their places.
            if (fullTree == null)
                fullTree = Capture(Nodes);
            else if (!ParseAllNodes().SequenceEqual(shownNodes))
                fullTree = Merge(fullTree, Nodes, Flatten(fullTree).ToDictionary(e => e.Node), new HashSet<TreeNode>(shownNodes));
            BeginUpdate();
            Nodes.Clear();
            Detach(fullTree);
            Restore(Nodes, fullTree);
            if (searchText.Length == 0)
            {
                // Mono collapses a removed node that is selected; the nodes get back the expanded
                // state they had before the filter.
                foreach (var e in Flatten(fullTree))
                    if (e.Expanded)
                        e.Node.Expand();
                    else
                        e.Node.Collapse();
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
            // Hidden nodes leave the selection, and the change is raised so the owner follows it.
            var hidden = SelectedNodes.Where(n => !shownNodes.Contains(n)).ToList();
            foreach (var n in hidden)
            {
                SelectedNodes.Remove(n);
                Mark(n, false);
            }
            SelectedNode = selected != null && shownNodes.Contains(selected) ? selected : SelectedNodes.FirstOrDefault();
            filtering = false;
            if (hidden.Count > 0)
                base.OnAfterSelect(new TreeViewEventArgs(SelectedNode));
        }

        static IEnumerable<Entry> Flatten(List<Entry> entries)
        {
            return entries.SelectMany(e => new[] { e }.Concat(Flatten(e.Children)));
        }

        // The shown nodes in their current order, each with its merged children, and the hidden
        // entries of the old level put back after the node that came before them.
        static List<Entry> Merge(List<Entry> old, TreeNodeCollection shown, Dictionary<TreeNode, Entry> oldEntries, HashSet<TreeNode> wasShown)
        {
            Entry was;
            var merged = shown.Cast<TreeNode>().Select(n => new Entry
            {
                Node = n,
                Children = Merge(oldEntries.TryGetValue(n, out was) ? was.Children : new List<Entry>(), n.Nodes, oldEntries, wasShown),
                Expanded = was != null ? was.Expanded : n.IsExpanded
            }).ToList();
            int at = 0;
            foreach (var e in old)
            {
                int i = merged.FindIndex(m => m.Node == e.Node);
                if (!wasShown.Contains(e.Node))
                    merged.Insert(at++, e);
                else if (i >= 0)
                    at = i + 1;
            }
            return merged;
        }

        static List<Entry> Capture(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().Select(n => new Entry { Node = n, Children = Capture(n.Nodes), Expanded = n.IsExpanded }).ToList();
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
