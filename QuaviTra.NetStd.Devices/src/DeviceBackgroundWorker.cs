/*
 * Runs a supplied asynchronous job repeatedly on a BackgroundWorker, pausing a set timeout between
 * runs, until ShutDown signals it. Suspend and Continue toggle a flag that is checked under the
 * same lock that covers each run, so they wait for a running job to finish. The completion
 * callback receives any exception that ended the loop.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices
{
    internal class DeviceBackgroundWorker: IDisposable
    {
        private readonly object _suspendLock = new();
        private BackgroundWorker _worker;
        private ManualResetEvent _shutDownEvent;
        private ManualResetEvent _doneEvent;
        private Func<Task> _doWork;
        private int _workerTimeoutMs;
        private bool _suspend;

        public void Start(Func<Task> doWork,
                       Action<Exception> workerCompleted,
                       int workerTimeoutMs)
        {
            // A second Start while a worker exists is ignored, keeping the first job and timeout.
            if (_worker != null)
            {
                return;
            }

            _workerTimeoutMs = workerTimeoutMs;
            _doWork = doWork ?? throw new ArgumentNullException(nameof(doWork));
            _worker = new BackgroundWorker
            {
                WorkerSupportsCancellation = true,
            };
            _worker.DoWork += BackgroundWorker_DoWork!;
            _worker.RunWorkerCompleted += (sender, e)
                                        => workerCompleted(e.Error);
            _worker.RunWorkerAsync();
        }

        public void ShutDown()
        {
            // Setting the event ends the current wait early; WaitOne then blocks until the loop's
            // finally block has signalled completion.
            _shutDownEvent?.Set();
            _worker?.CancelAsync();
            _doneEvent?.WaitOne();
        }

        public void Suspend()
        {
            lock (_suspendLock)
            {
                _suspend = true;
            }
        }

        public void Continue()
        {
            lock (_suspendLock)
            {
                _suspend = false;
            }
        }

        public void Dispose()
        {
            _doneEvent?.Dispose();
            _shutDownEvent?.Dispose();
            _worker?.Dispose();

            _shutDownEvent = null;
            _doneEvent = null;
            _worker = null;
        }

        private void BackgroundWorker_DoWork(object sender,
                                            DoWorkEventArgs e)
        {
            try
            {
                // Both events are created on the worker thread when the loop starts.
                _doneEvent = new ManualResetEvent(false);
                _shutDownEvent = new ManualResetEvent(false);
                var worker = sender as BackgroundWorker;
                while (!worker!.CancellationPending)
                {
                    // The wait doubles as the pause between runs: a timeout continues the loop,
                    // while a signal exits it.
                    if (_shutDownEvent.WaitOne(_workerTimeoutMs))
                    {
                        return;
                    }

                    lock (_suspendLock)
                    {
                        if (!_suspend)
                        {
                            // The job is awaited synchronously, so runs never overlap and the lock
                            // is held for the whole run.
                            _doWork().Wait();
                        }
                    }
                }
            }
            finally
            {
                // Signalled on every exit path, including exceptions, so the wait in ShutDown can
                // return.
                _doneEvent.Set();
            }
        }
    }
}
