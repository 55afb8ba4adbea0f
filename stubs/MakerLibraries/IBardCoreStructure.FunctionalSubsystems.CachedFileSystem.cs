// Stand-in for the maker's cached view of the account's remote file system (handles, elements, folders, files).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems.Crypt;

namespace IBardCoreStructure.FunctionalSubsystems.CachedFileSystem
{
    /// <summary>The path of a remote element given by the database ids of the folders leading to it.</summary>
    [Serializable]
    public class InternalPath : IEquatable<InternalPath>
    {
        private readonly long[] _ids;

        public InternalPath(IEnumerable<long> ids)
        {
            _ids = ids.ToArray();
        }

        public IList<long> Ids
        {
            get { return _ids.ToList(); }
        }

        public bool Equals(InternalPath other)
        {
            return other != null && _ids.SequenceEqual(other._ids);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as InternalPath);
        }

        public override int GetHashCode()
        {
            return _ids.Aggregate(17, (hash, id) => hash * 31 + id.GetHashCode());
        }

        public override string ToString()
        {
            return string.Join("/", _ids);
        }
    }

    public interface IFileSystemElement
    {
        long DatabaseId { get; }
        string Name { get; }
        FileAttributes Attributes { get; }
        DateTime? AdditionDate { get; }
        DateTime? LocalModificationDate { get; }
        EncryptionType Encryption { get; }
        bool HasWritePrivilege { get; }
        bool IsVersioned { get; }
        bool IsSynchronized { get; }
        bool IsVirtualElement { get; }
        bool IsVisible { get; }
    }

    public interface IDirectory : IFileSystemElement
    {
        IEnumerable<IDirectory> Subdirectories { get; }
        IEnumerable<IFile> Files { get; }
    }

    public interface IFile : IFileSystemElement
    {
        long Size { get; }

        /// <summary>True when the stored data of the file is incomplete.</summary>
        bool IsDamaged { get; }
    }

    /// <summary>The owner and the privileges of a remote element.</summary>
    public interface IFilePermissions
    {
        string Owner { get; }

        /// <summary>The account groups that may read the element.</summary>
        ICollection<string> ReadGroups { get; set; }

        /// <summary>The account groups that may change the element.</summary>
        ICollection<string> WriteGroups { get; set; }
    }

    public enum RefreshPriority
    {
        UseCache,
        AlwaysRefreshFromServer
    }

    /// <summary>A handle on one remote element; disposing it releases the element.</summary>
    public interface IFileSystemHandle : IDisposable
    {
        IFileSystemElement GetElement();
        IDirectory GetContents(RefreshPriority priority = RefreshPriority.UseCache);
        InternalPath GetInternalPath();
        IBardVisualRemotePath GetRemotePath();
    }

    /// <summary>Elements of one folder, given by their internal paths.</summary>
    [Serializable]
    public class FolderChildrenIdsGroup
    {
        public FolderChildrenIdsGroup(params InternalPath[] children)
        {
            Children = children.ToList();
        }

        public IList<InternalPath> Children { get; private set; }
    }
}
