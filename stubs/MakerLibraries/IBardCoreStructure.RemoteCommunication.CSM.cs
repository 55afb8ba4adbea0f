// Stand-in for the maker's avatar data from the account server (IBardCoreStructure.RemoteCommunication.CSM).
using System;

namespace IBardCoreStructure.RemoteCommunication.CSM
{
    public interface IAvatar
    {
        /// <summary>The image, or null when the server has nothing newer than LastModified asked.</summary>
        byte[] Data { get; }

        DateTime? LastModified { get; }
    }

    [Serializable]
    public class Avatar : IAvatar
    {
        public Avatar(byte[] data, DateTime? lastModified)
        {
            Data = data;
            LastModified = lastModified;
        }

        public byte[] Data { get; private set; }

        public DateTime? LastModified { get; private set; }
    }
}
