// Stand-in for the maker's exceptions of user actions, and the attribute that says how to show them.
using System;
using System.Linq;
using System.Runtime.Serialization;
using Utils;

namespace IBardCoreStructure.HighLevelLogic.Exceptions
{
    /// <summary>Says whether an exception type is shown to the user as an error, a warning or an information.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class MessageTypedAttribute : Attribute
    {
        public MessageTypedAttribute(MessageType messageType)
        {
            MessageType = messageType;
        }

        public MessageType MessageType { get; private set; }

        /// <summary>The attribute of the type (or of a base type), or null.</summary>
        public static MessageTypedAttribute GetAttributeValue(Type type)
        {
            return type.GetCustomAttributes(typeof(MessageTypedAttribute), true).Cast<MessageTypedAttribute>().FirstOrDefault();
        }
    }

    /// <summary>An operation on a remote file or folder failed.</summary>
    [Serializable]
    [MessageTyped(MessageType.Warning)]
    public class FileSystemElementException : Exception
    {
        public FileSystemElementException(string message) : base(message) { }

        protected FileSystemElementException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class InvalidFolderNameException : FileSystemElementException
    {
        public InvalidFolderNameException(string folderName) : base(Language.Resource.FolderPathIsInvalid + ": " + folderName) { }

        protected InvalidFolderNameException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
