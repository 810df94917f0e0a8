// Stand-in for the host editor's tree helpers (Yukar.Tool.TreeViewHelper), which can't be had here:
// node walking and lookup, and drag and drop of the selected nodes within a tree.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SBControl;
using Yukar.Common.Rom;

namespace Yukar.Tool
{
    public static class TreeViewHelper
    {
        public enum Availability
        {
            None,
            All,
        }

        // Dragging asks startDrag to pick the nodes, then getDragging for them. A drop is allowed
        // when beforeDrop(target, node) gives All for every node (target null = below the last
        // node, which then acts as the target). A node dropped on a node of its parent's level
        // becomes that node's last child; dropped on a node of its own level it goes before it.
        // setCategory then gets each moved node (Index already new) and its new parent's text.
        // The plug-in passes null for the three Delegate arguments.
        public static void addMultiDragDropSupportToTreeView(MultiSelectTreeView tree,
            Action<MultiSelectTreeView> startDrag, Func<TreeNode, TreeNode, Availability> beforeDrop,
            Action<TreeNode, string> setCategory, Delegate inUnused1, Delegate inUnused2,
            Func<MultiSelectTreeView, TreeNode[]> getDragging, Delegate inUnused3)
        {
            tree.AllowDrop = true;
            // The dragged nodes travel in the drag data.
            Func<DragEventArgs, TreeNode[]> draggingOf = e => e.Data.GetData(typeof(TreeNode[])) as TreeNode[];
            tree.ItemDrag += (s, e) =>
            {
                startDrag(tree);
                var dragging = getDragging(tree);
                if (dragging != null && dragging.Length > 0)
                    tree.DoDragDrop(new DataObject(dragging), DragDropEffects.Move);
            };
            Func<DragEventArgs, TreeNode> targetOf = e => tree.GetNodeAt(tree.PointToClient(new Point(e.X, e.Y)));
            Func<TreeNode[], TreeNode, bool> canDrop = (dragging, target) =>
                dragging != null && dragging.Length > 0 && tree.Nodes.Count > 0
                && dragging.All(n => n.TreeView == tree && beforeDrop(target, n) == Availability.All && placeOf(tree, target ?? tree.Nodes[tree.Nodes.Count - 1], n) != null);
            tree.DragOver += (s, e) =>
            {
                e.Effect = canDrop(draggingOf(e), targetOf(e)) ? DragDropEffects.Move : DragDropEffects.None;
            };
            tree.DragDrop += (s, e) =>
            {
                var dragging = draggingOf(e);
                var target = targetOf(e);
                if (!canDrop(dragging, target))
                    return;
                target = target ?? tree.Nodes[tree.Nodes.Count - 1];
                tree.BeginUpdate();
                foreach (var node in dragging)
                {
                    var into = placeOf(tree, target, node);
                    bool before = target.Level == node.Level;
                    node.Remove();
                    if (before)
                        into.Insert(target.Index, node);
                    else
                        into.Add(node);
                    setCategory(node, node.Parent?.Text ?? "");
                }
                tree.EndUpdate();
            };
        }

        // The collection a node dropped on target goes into, or null if it can't go there.
        static TreeNodeCollection placeOf(TreeView tree, TreeNode target, TreeNode node)
        {
            if (nodeIsAncestor(node, target))
                return null;
            if (target.Level == node.Level)
                return target.Parent?.Nodes ?? tree.Nodes;
            return target.Level == node.Level - 1 ? target.Nodes : null;
        }

        static bool nodeIsAncestor(TreeNode node, TreeNode target)
        {
            for (var n = target; n != null; n = n.Parent)
                if (n == node)
                    return true;
            return false;
        }

        // Removes the node, dropping it and its children from the tree's selection.
        public static void nodeRemove(TreeNode node)
        {
            if (node.TreeView is MultiSelectTreeView tree)
                tree.SelectedNodes.RemoveAll(n => n == node || ParseNodes(node.Nodes).Contains(n));
            node.Remove();
        }

        // The item itself, or null for folders and anything that is not a rom item.
        public static RomItem CastNotFolderRomItem(object tag)
        {
            return tag is Folder ? null : tag as RomItem;
        }

        public static IEnumerable<TreeNode> ParseNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (var child in ParseNodes(node.Nodes))
                    yield return child;
            }
        }

        public static TreeNode findNode(MultiSelectTreeView tree, RomItem rom)
        {
            return ParseNodes(tree.Nodes).FirstOrDefault(n => SBTreeView.getNodeTag(n) == rom);
        }
    }
}
