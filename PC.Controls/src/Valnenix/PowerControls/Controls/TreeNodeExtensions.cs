/*
 * Returns the full data store display name of a PowerControlsTreeNode via
 * GetDataStoreDisplayName(true), and an empty string for any other node or a null node.
 */
using System.Windows.Forms;

namespace Valnenix.PowerControls.Controls
{
    public static class TreeNodeExtensions
    {
        public static string GetFullDataStoreName(this TreeNode treeNode)
        {
            var name = string.Empty;
            // Show the full DataStore Path
            var pcNode = treeNode as PowerControlsTreeNode;

            if (pcNode != null)
            {
                name = pcNode.GetDataStoreDisplayName(true);
            }
            return name;
        }
    }
}
