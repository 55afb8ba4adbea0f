// Stand-in for the maker's Utils.Threading: a single-task worker thread and a small thread pool.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Utils.Threading
{
    /// <summary>
    /// A background thread that runs the most recently given task; a task given while another
    /// waits replaces the waiting one.
    /// </summary>
    public class OneTaskThread : IDisposable
    {
        private readonly object _sync = new object();
        private readonly Thread _thread;
        private Action _nextTask;
        private bool _disposed;

        public OneTaskThread(string name)
        {
            _thread = new Thread(Work) { Name = name, IsBackground = true };
            _thread.Start();
        }

        public Action NextTask
        {
            set
            {
                lock (_sync)
                {
                    _nextTask = value;
                    Monitor.Pulse(_sync);
                }
            }
        }

        private void Work()
        {
            while (true)
            {
                Action task;
                lock (_sync)
                {
                    while (_nextTask == null && !_disposed) Monitor.Wait(_sync);
                    if (_disposed) return;
                    task = _nextTask;
                    _nextTask = null;
                }
                try
                {
                    task();
                }
                catch (Exception ex)
                {
                    Logger.WriteException(ex);
                }
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                _disposed = true;
                Monitor.Pulse(_sync);
            }
        }
    }

    /// <summary>
    /// A fixed number of background threads that run queued work items in order. The threads are
    /// STA: a work item may show a dialog (the remote files' Upload shows a file dialog).
    /// </summary>
    public class SimpleThreadPool : IDisposable
    {
        private readonly Queue<Action> _queue = new Queue<Action>();
        private bool _disposed;

        public SimpleThreadPool(int threadCount = 2)
        {
            for (int i = 0; i < threadCount; i++)
            {
                var thread = new Thread(Work) { Name = "SimpleThreadPool " + i, IsBackground = true };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
        }

        public void QueueWorkItem(Action workItem)
        {
            lock (_queue)
            {
                _queue.Enqueue(workItem);
                Monitor.Pulse(_queue);
            }
        }

        private void Work()
        {
            while (true)
            {
                Action item;
                lock (_queue)
                {
                    while (_queue.Count == 0 && !_disposed) Monitor.Wait(_queue);
                    if (_disposed) return;
                    item = _queue.Dequeue();
                }
                try
                {
                    item();
                }
                catch (Exception ex)
                {
                    Logger.WriteException(ex);
                }
            }
        }

        public void Dispose()
        {
            lock (_queue)
            {
                _disposed = true;
                Monitor.PulseAll(_queue);
            }
        }
    }
}
