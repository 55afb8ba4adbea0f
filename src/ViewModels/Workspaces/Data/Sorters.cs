/*
 * Two IComparer orderings for remote tree entries; each casts its arguments to RemoteNodeInfo and
 * compares their TreeNode.
 */
using System;
using System.Collections;
using iBardWpfClient.ViewModels.Workspaces.Data;
using Themes.ViewModels.Tree;

namespace iBardWpfClient.ViewModels.Workspaces.Data
{
    /// <summary>
    /// Directories come first, and entries of the same kind are ordered by Name, ignoring case; an
    /// argument that is not a RemoteNodeInfo throws InvalidCastException.
    /// </summary>
    public class NameSorter : IComparer
    {
        public int Compare(object x, object y)
        {
			var sortA = ((DataInIBardBaseVM.RemoteNodeInfo) x).TreeNode;
			var sortC = ((DataInIBardBaseVM.RemoteNodeInfo)y).TreeNode;     

            if ((sortA.IsDirectory && sortC.IsDirectory) ||
                (!sortA.IsDirectory && !sortC.IsDirectory))
            {
                return String.Compare(sortA.Name, sortC.Name, StringComparison.OrdinalIgnoreCase);
            }
            
			// A directory goes before any file, an empty file too.
			if(sortA.IsDirectory && !sortC.IsDirectory) return -1;

            // Reached only when x is a file and y is a directory.
            return 1;
            
        }
    }

    public class SizeSorter : IComparer
    {
        public int Compare(object x, object y)
        {
            var sortA = ((DataInIBardBaseVM.RemoteNodeInfo)x).TreeNode;
            var sortC = ((DataInIBardBaseVM.RemoteNodeInfo)y).TreeNode;     


            // Two directories are ordered by name, ignoring case; any other pair, a directory
            // against a file included, is ordered by Size.
            if (sortA.IsDirectory && sortC.IsDirectory)
            {
                return String.Compare(sortA.Name, sortC.Name, StringComparison.OrdinalIgnoreCase);
            }
            return sortA.Size.CompareTo(sortC.Size);
        }
    }
}
