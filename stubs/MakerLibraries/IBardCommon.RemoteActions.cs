// Stand-in for the maker's file information of a local element (IBardCommon.RemoteActions).
using System;
using System.IO;

namespace IBardCommon.RemoteActions
{
    public interface IFSInfo
    {
        FileAttributes Attributes { get; }
        DateTime CreationTime { get; }
        DateTime LastWriteTime { get; }
    }

    [Serializable]
    public class FSInfo : IFSInfo
    {
        public FSInfo(FileAttributes attributes, DateTime creationTime, DateTime lastWriteTime)
        {
            Attributes = attributes;
            CreationTime = creationTime;
            LastWriteTime = lastWriteTime;
        }

        public FileAttributes Attributes { get; private set; }
        public DateTime CreationTime { get; private set; }
        public DateTime LastWriteTime { get; private set; }
    }
}
