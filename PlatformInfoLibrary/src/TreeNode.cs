/*
 * Tree node pairing a PciLibrary device info record with a parent link and a child list.
 */
using System.Collections.Generic;
using PciInfoLibrary;

namespace PlatformInfoLibrary
{
    class TreeNode
    {
        public TreeNode father = null;
        public PciLibrary.DeviceNodeInfo info = null;
        /// <summary>
        /// Starts empty; callers must add children and set each child's father themselves.
        /// </summary>
        public List<TreeNode> childrens = new List<TreeNode>();

        public TreeNode()
        {
        }
    }
}
