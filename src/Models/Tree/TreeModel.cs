using System;
using System.Collections.Generic;
using System.Linq;

namespace iBardWpfClient.Models.Tree
{
    /// <summary>
    /// Selection model of the folder-selection tree: one PathNode per path that a view node or a
    /// root has named, under an invisible RootNode. Green roots are the folders the user picked,
    /// black roots the ones already synchronized. View nodes attach to the PathNode of their path
    /// and follow its state; nodes without a path attach to the RootNode.
    /// </summary>
    public class TreeModel
    {
        /// <summary>
        /// The separator of the paths that PathNode joins.
        /// </summary>
        private const char Separator = '\\';

        private readonly RootNode _rootNode = new RootNode();

        /// <summary>
        /// Marks the path as a root of the given colour. A path inside another root is already
        /// covered by it and is left as it is.
        /// </summary>
        public void AddRoot(string path, NodeColor color)
        {
            lock (_rootNode)
            {
                PathNode node = FindNode(path, true);
                if (node == null || node.IsContent)
                    return;
                node.IsRoot = true;
                SetColor(node, color);
            }
        }

        /// <summary>
        /// Unmarks a root that the user picked; black roots stay.
        /// </summary>
        public void RemoveGreenRoot(string path)
        {
            lock (_rootNode)
            {
                PathNode node = FindNode(path, false);
                if (node != null && node.IsRoot && node.Color == NodeColor.Green)
                    RemoveRoot(node);
            }
        }

        public void RemoveAllRoots()
        {
            lock (_rootNode)
            {
                foreach (PathNode root in GetRootNodes(null))
                    RemoveRoot(root);
            }
        }

        public void RemoveAllRoots(NodeColor color)
        {
            lock (_rootNode)
            {
                foreach (PathNode root in GetRootNodes(color))
                    RemoveRoot(root);
            }
        }

        /// <summary>
        /// The full paths of the roots that the user picked (green); a drive is given with its
        /// separator ("C:\").
        /// </summary>
        public string[] GetRootFoldres()
        {
            lock (_rootNode)
            {
                return GetRootNodes(NodeColor.Green).Select(ToFolderPath).ToArray();
            }
        }

        public string[] GetRootFoldres(NodeColor color)
        {
            lock (_rootNode)
            {
                return GetRootNodes(color).Select(ToFolderPath).ToArray();
            }
        }

        /// <summary>
        /// Attaches the node to the PathNode of its path (made when missing), which hands it its
        /// state at once. Attaching a node twice has no further effect.
        /// </summary>
        public void Attach(IAttachableNode node)
        {
            lock (_rootNode)
            {
                PathNode pathNode = node.Path == null ? _rootNode : FindNode(node.Path.FullPath, true);
                if (pathNode != null && !pathNode.AttachedNodes.Contains(node))
                    pathNode.AttachNode(node);
            }
        }

        public void Detach(IAttachableNode node)
        {
            lock (_rootNode)
            {
                PathNode pathNode = node.Path == null ? _rootNode : FindNode(node.Path.FullPath, false);
                if (pathNode != null)
                    pathNode.DetachNode(node);
            }
        }

        private PathNode FindNode(string path, bool create)
        {
            PathNode current = _rootNode;
            foreach (string name in path.Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries))
            {
                PathNode next = current.Succesors.FirstOrDefault(n => string.Equals(n.Name, name, StringComparison.OrdinalIgnoreCase));
                if (next == null)
                {
                    if (!create)
                        return null;
                    next = new PathNode(current) { Name = name };
                    current.AddSuccesor(next);
                }
                current = next;
            }
            return current == _rootNode ? null : current;
        }

        private IEnumerable<PathNode> GetRootNodes(NodeColor? color)
        {
            var result = new List<PathNode>();
            var pending = new Stack<PathNode>(_rootNode.Succesors);
            while (pending.Count > 0)
            {
                PathNode node = pending.Pop();
                if (node.IsRoot && (color == null || node.Color == color))
                    result.Add(node);
                foreach (PathNode successor in node.Succesors)
                    pending.Push(successor);
            }
            return result;
        }

        private static void RemoveRoot(PathNode node)
        {
            node.IsRoot = false;
            SetColor(node, NodeColor.Unknown);
        }

        /// <summary>
        /// The content below a root shows the root's colour; the leaves are set first, since a
        /// node takes its colour from its children when one of them changes. A root below keeps
        /// its own colour.
        /// </summary>
        private static void SetColor(PathNode node, NodeColor color)
        {
            foreach (PathNode successor in node.Succesors.Where(s => !s.IsRoot))
                SetColor(successor, color);
            node.Color = color;
        }

        private static string ToFolderPath(PathNode node)
        {
            string path = node.FullPath;
            return path.EndsWith(":") ? path + Separator : path;
        }
    }
}
