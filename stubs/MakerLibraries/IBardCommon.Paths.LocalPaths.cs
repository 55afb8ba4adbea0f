// Stand-in for the maker's kinds of local path (IBardCommon.Paths.LocalPaths): mounted drives, SMB shares, FTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IBardCommon.Paths.LocalPaths
{
    /// <summary>A path on a drive of this machine ("C:\dir\file" or "/dir/file").</summary>
    [Serializable]
    public class MountedLocalPath : IBardLocalPath
    {
        public MountedLocalPath(string path)
            : this(Path.GetPathRoot(path), Split(path.Substring(Path.GetPathRoot(path).Length), '\\', '/'))
        {
        }

        private MountedLocalPath(string root, IEnumerable<string> elements)
            : base(NormalizeRoot(root), elements)
        {
        }

        protected override string Separator
        {
            get { return Path.DirectorySeparatorChar.ToString(); }
        }

        protected override StringComparison Comparison
        {
            get { return Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal; }
        }

        private static string NormalizeRoot(string root)
        {
            // "C:" and "C:\" are the same drive root.
            return root.EndsWith(":", StringComparison.Ordinal) ? root + Path.DirectorySeparatorChar : root;
        }

        public override IBardLocalPath GetParent()
        {
            return IsRoot ? null : new MountedLocalPath(Root, ParentElements());
        }

        public override IBardLocalPath GetRoot()
        {
            return new MountedLocalPath(Root, Enumerable.Empty<string>());
        }
    }

    /// <summary>A path on an SMB share: \\server\share\dir. The server is the root.</summary>
    [Serializable]
    public class SmbLocalPath : IBardLocalPath
    {
        public SmbLocalPath(string path)
            : this(Split(path, '\\', '/'))
        {
        }

        private SmbLocalPath(string[] parts)
            : this(@"\\" + parts.FirstOrDefault() + @"\", parts.Skip(1))
        {
            if (parts.Length == 0) throw new ArgumentException("An SMB path needs a server.");
        }

        private SmbLocalPath(string root, IEnumerable<string> elements)
            : base(root, elements)
        {
        }

        protected override string Separator
        {
            get { return @"\"; }
        }

        protected override StringComparison Comparison
        {
            get { return StringComparison.OrdinalIgnoreCase; }
        }

        public override IBardLocalPath GetParent()
        {
            return IsRoot ? null : new SmbLocalPath(Root, ParentElements());
        }

        public override IBardLocalPath GetRoot()
        {
            return new SmbLocalPath(Root, Enumerable.Empty<string>());
        }
    }

    /// <summary>A path on an FTP server: ftp://host/dir. The host is the root.</summary>
    [Serializable]
    public class FtpLocalPath : IBardLocalPath
    {
        public const string Scheme = "ftp://";

        public FtpLocalPath(string path)
            : this(Split(path.Substring(Scheme.Length), '/'))
        {
        }

        private FtpLocalPath(string[] parts)
            : this(Scheme + parts.FirstOrDefault() + "/", parts.Skip(1))
        {
            if (parts.Length == 0) throw new ArgumentException("An FTP path needs a host.");
        }

        private FtpLocalPath(string root, IEnumerable<string> elements)
            : base(root, elements)
        {
        }

        protected override string Separator
        {
            get { return "/"; }
        }

        public override IBardLocalPath GetParent()
        {
            return IsRoot ? null : new FtpLocalPath(Root, ParentElements());
        }

        public override IBardLocalPath GetRoot()
        {
            return new FtpLocalPath(Root, Enumerable.Empty<string>());
        }
    }
}
