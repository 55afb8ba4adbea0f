/*
 * Carries a single item of type T, fixed at construction, to change-request event handlers.
 */
using System;

namespace iBardWpfClient.Models.Tree
{
    public class ChangeRequestEventArgs<T> : EventArgs
    {
        public T Item { get; private set; }
        public ChangeRequestEventArgs(T item)
        {
            Item = item;
        }
    }
}
