// Stand-in for the maker's path types (IBardCommon.Paths): local paths of this machine and remote paths of the account.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IBardCommon.Paths.LocalPaths;

namespace IBardCommon.Paths
{
    /// <summary>A path made of a root (such as "C:\", "\\server\", "ftp://host/" or "/") and its elements.</summary>
    [Serializable]
    public abstract class IBardPath : IEquatable<IBardPath>
    {
        private readonly string _root;
        private readonly string[] _elements;

        protected IBardPath(string root, IEnumerable<string> elements)
        {
            _root = root;
            _elements = elements.ToArray();
        }

        protected abstract string Separator { get; }

        protected virtual StringComparison Comparison
        {
            get { return StringComparison.Ordinal; }
        }

        public string FullPath
        {
            get { return _root + string.Join(Separator, _elements); }
        }

        /// <summary>The elements after the root.</summary>
        public IList<string> PathElements
        {
            get { return _elements.ToList(); }
        }

        protected string Root
        {
            get { return _root; }
        }

        /// <summary>The last element, or null for a root.</summary>
        public string GetFileName()
        {
            return _elements.LastOrDefault();
        }

        /// <summary>The extension of the last element with its dot ("" when it has none).</summary>
        public string GetExtension()
        {
            return Path.GetExtension(GetFileName() ?? string.Empty);
        }

        /// <summary>True when other lies below this path.</summary>
        public bool IsAncestorOf(IBardPath other)
        {
            if (other == null || other.GetType() != GetType() || other._elements.Length <= _elements.Length
                || !string.Equals(_root, other._root, Comparison))
            {
                return false;
            }
            return !_elements.Where((element, i) => !string.Equals(element, other._elements[i], Comparison)).Any();
        }

        protected static string[] Split(string path, params char[] separators)
        {
            return path.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        }

        protected IEnumerable<string> ParentElements()
        {
            return _elements.Take(_elements.Length - 1);
        }

        protected bool IsRoot
        {
            get { return _elements.Length == 0; }
        }

        public bool Equals(IBardPath other)
        {
            return !ReferenceEquals(other, null) && other.GetType() == GetType() && string.Equals(FullPath, other.FullPath, Comparison);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IBardPath);
        }

        public override int GetHashCode()
        {
            return Comparison == StringComparison.Ordinal ? FullPath.GetHashCode() : FullPath.ToUpperInvariant().GetHashCode();
        }

        public static bool operator ==(IBardPath first, IBardPath second)
        {
            return ReferenceEquals(first, null) ? ReferenceEquals(second, null) : first.Equals(second);
        }

        public static bool operator !=(IBardPath first, IBardPath second)
        {
            return !(first == second);
        }

        public override string ToString()
        {
            return FullPath;
        }
    }

    /// <summary>A path on this machine: a mounted drive, an SMB share or an FTP location.</summary>
    [Serializable]
    public abstract class IBardLocalPath : IBardPath
    {
        protected IBardLocalPath(string root, IEnumerable<string> elements)
            : base(root, elements)
        {
        }

        /// <summary>The path of the text's kind (ftp://..., \\server\share\... or a rooted path); null for null.</summary>
        public static IBardLocalPath Wrap(string path)
        {
            if (path == null) return null;
            if (path.StartsWith(FtpLocalPath.Scheme, StringComparison.OrdinalIgnoreCase)) return new FtpLocalPath(path);
            if (path.StartsWith(@"\\", StringComparison.Ordinal)) return new SmbLocalPath(path);
            if (Path.IsPathRooted(path)) return new MountedLocalPath(path);
            throw new ArgumentException("Not an absolute local path: " + path, "path");
        }

        /// <summary>The folder that holds this path, or null for a root.</summary>
        public abstract IBardLocalPath GetParent();

        /// <summary>The root (drive, share or server) of this path.</summary>
        public abstract IBardLocalPath GetRoot();
    }

    /// <summary>A path in the account's remote file system; elements are separated by '/'.</summary>
    [Serializable]
    public class IBardVisualRemotePath : IBardPath
    {
        private static readonly char[] InvalidPartChars = "/\\:*?\"<>|".ToCharArray();

        private IBardVisualRemotePath(IEnumerable<string> elements)
            : base("/", elements)
        {
        }

        protected override string Separator
        {
            get { return "/"; }
        }

        public static IBardVisualRemotePath Wrap(string path)
        {
            return path == null ? null : new IBardVisualRemotePath(Split(path, '/'));
        }

        /// <summary>True when the text may be one element of a remote path (a file or folder name).</summary>
        public static bool IsRemotePathPartValid(string part)
        {
            return !string.IsNullOrWhiteSpace(part) && part != "." && part != ".."
                && part.IndexOfAny(InvalidPartChars) < 0 && !part.Any(char.IsControl)
                && !part.EndsWith(" ", StringComparison.Ordinal) && !part.EndsWith(".", StringComparison.Ordinal);
        }

        /// <summary>The elements after the root, the user's root folder first.</summary>
        public string[] Elements
        {
            get { return PathElements.ToArray(); }
        }

        public IBardVisualRemotePath Combine(string relativePath)
        {
            return new IBardVisualRemotePath(PathElements.Concat(Split(relativePath, '/')));
        }

        public IBardVisualRemotePath GetParent()
        {
            return IsRoot ? null : new IBardVisualRemotePath(ParentElements());
        }
    }

    public static class URLHelper
    {
        /// <summary>The parent of a remote path given as text; null for the root or null.</summary>
        public static string GetParent(string remotePath)
        {
            IBardVisualRemotePath parent = remotePath == null ? null : IBardVisualRemotePath.Wrap(remotePath).GetParent();
            return parent == null ? null : parent.FullPath;
        }
    }
}
