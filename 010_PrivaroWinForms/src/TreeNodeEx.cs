/*
 * A tree node type with a constructor that sets the text, tag and image keys, plus recursive
 * depth-first searches by tag text or by node name, and a helper that expands the node a name
 * search finds.
 */
using System.Windows.Forms;

namespace Privaro.WinForms
{
    public class TreeNodeEx : TreeNode
        {
        public TreeNodeEx() : base()
        {

        }

        /// <summary>
        /// Text is already set by the base constructor, so setting it again here changes nothing.
        /// </summary>
        public TreeNodeEx(string text, object tag, string imageKey, string selectedImageKey) : base(text)
        {
            this.ImageKey = imageKey;
            this.SelectedImageKey = selectedImageKey;
            this.Text = text;
            this.Tag = tag; 
        }

        public static TreeNodeEx FindNode(TreeNodeCollection currentNodeCollection, string tag)
            {
            if (currentNodeCollection != null)
                {
                // The search is pre-order: each node is tested before its subtree, so the first
                // match in display order wins. Each node must be a TreeNodeEx with a non-null Tag,
                // because the loop casts and calls ToString on every Tag.
                foreach (TreeNodeEx node in currentNodeCollection)
                    {
                    if (node.Tag.ToString() == tag)
                        {
                        return node;
                        }
                    TreeNodeEx foundNode = FindNode(node.Nodes, tag);
                    if (foundNode != null)
                        {
                        return foundNode;
                        }
                    }
                }
            return null;
            }

        public static TreeNodeEx FindNodeByName(TreeNodeCollection currentNodeCollection, string name)
            {
            if (currentNodeCollection != null)
                {
                foreach (TreeNodeEx node in currentNodeCollection)
                    {
                    if (node.Name.ToString() == name)
                        {
                        return node;
                        }
                    TreeNodeEx foundNode = FindNodeByName(node.Nodes, name);
                    if (foundNode != null)
                        {
                        return foundNode;
                        }
                    }
                }
            return null;
            }

        /// <summary>
        /// Expands only the first node named treeNodeNameToExpand, and does nothing when no node
        /// has that name.
        /// </summary>
        public static void ExpandNodeByName(TreeView treeView, string treeNodeNameToExpand)
            {
            TreeNodeEx node = TreeNodeEx.FindNodeByName(treeView.Nodes, treeNodeNameToExpand);
            if (node != null)
                {
                node.Expand();
                }
            }
        };
    }
