// Stand-in for the maker's access to the sources of backups (IBardRemoteActions.SourceAccess.MountedDriveConnections).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IBardCommon.Paths;
using IBardCommon.RemoteActions;
using IBardCoreStructure.FunctionalSubsystems.WorkingCopies;

namespace IBardRemoteActions.SourceAccess.MountedDriveConnections
{
    /// <summary>A connection to where local elements live: a drive, an SMB share or an FTP server.</summary>
    public interface ISourceConnection : IDisposable
    {
        LocalElementStatus GetStatus(IBardLocalPath path);
        IFSInfo GetInfo(IBardLocalPath path);

        /// <summary>The files of a folder.</summary>
        IList<IBardLocalPath> GetFiles(IBardLocalPath folder);

        DateTime GetLastWriteTime(IBardLocalPath path);
    }

    /// <summary>Reaches paths that the file system of this machine opens (drives and UNC shares).</summary>
    public class MountedDriveConnection : ISourceConnection
    {
        public LocalElementStatus GetStatus(IBardLocalPath path)
        {
            if (File.Exists(path.FullPath)) return LocalElementStatus.File;
            return Directory.Exists(path.FullPath) ? LocalElementStatus.Folder : LocalElementStatus.NotSet;
        }

        public IFSInfo GetInfo(IBardLocalPath path)
        {
            FileSystemInfo info = GetStatus(path) == LocalElementStatus.File
                ? (FileSystemInfo)new FileInfo(path.FullPath)
                : new DirectoryInfo(path.FullPath);
            if (!info.Exists) throw new FileNotFoundException("No file or folder at the path.", path.FullPath);
            return new FSInfo(info.Attributes, info.CreationTime, info.LastWriteTime);
        }

        public IList<IBardLocalPath> GetFiles(IBardLocalPath folder)
        {
            return Directory.GetFiles(folder.FullPath).Select(IBardLocalPath.Wrap).ToList();
        }

        public DateTime GetLastWriteTime(IBardLocalPath path)
        {
            return GetInfo(path).LastWriteTime;
        }

        public void Dispose()
        {
        }
    }
}
