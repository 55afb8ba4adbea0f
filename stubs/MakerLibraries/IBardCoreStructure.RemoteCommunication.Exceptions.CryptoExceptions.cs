// Stand-in for the maker's exceptions of encryption key files.
using System;
using System.Runtime.Serialization;

namespace IBardCoreStructure.RemoteCommunication.Exceptions.CryptoExceptions
{
    [Serializable]
    public class CryptoFileException : Exception
    {
        public CryptoFileException(string message) : base(message) { }

        protected CryptoFileException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
