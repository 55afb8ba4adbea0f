/*
 * An invisible top node with an empty Name, so it drops out of FullPath. It is never root or
 * content, and setting either flag throws NotSupportedException.
 */
using System;

namespace iBardWpfClient.Models.Tree
{
    class RootNode : PathNode
    {
        public RootNode(): base(null)
        {
            State = NodeFill.Null;
            Name = "";
        }

        public override bool IsRoot
        {
            get { return false; }
            set { throw new NotSupportedException() ; }
        }

        /// <summary>
        /// Because this reads false, AddSuccesor never makes children added here content.
        /// </summary>
        public override bool IsContent
        {
            get { return false ; }
            set { throw new NotSupportedException(); }
        }
    }
}
