/*
 * Wraps a repeating System.Timers.Timer that invokes an asynchronous callback on each interval and
 * hands any exception to a separate action. A private enabled flag mirrors Start and Stop, so the
 * elapsed handler can re-apply it after its callback. Dispose detaches the handler and disposes
 * the timer.
 */
using System;
using System.Threading.Tasks;
using System.Timers;

namespace QuaviTra.NetStd.Devices
{
    internal class DeviceTimer: IDisposable
    {
        private Func<Task> _timerElapsedAsync;
        private Action<Exception> _timerExceptedAction;

        // A timer may run out of resources, if there are too many timers
        // We take care disposing them and if a timer should stop
        // we will disable it
        // https://learn.microsoft.com/en-us/dotnet/fundamentals/runtime-libraries/system-timers-timer
        private Timer _timer;
        /// <summary>
        /// Mirrors the requested state; the elapsed handler reads it before running the callback
        /// and again afterwards to set the timer's Enabled.
        /// </summary>
        private bool _timerEnabled;

        public DeviceTimer(Func<Task> timerElapsedAsync,
                            Action<Exception> timerExceptedAction,
                            double intervalMs)
        {
            _timerElapsedAsync = timerElapsedAsync;
            _timerExceptedAction = timerExceptedAction;
            _timer = new Timer
            {
                AutoReset = true,
                Interval = intervalMs,
            };
            _timer.Elapsed += TimerElapsed!;
        }

        public void Start()
        {
            _timerEnabled = true;
            _timer.Enabled = true;
        }

        public void Stop()
        {
            _timerEnabled = false;
            _timer.Enabled = false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            // Clearing the delegates releases them; because the flag is also cleared below, a late
            // elapsed call runs no callback.
            _timerElapsedAsync = null;
            _timerExceptedAction = null;

            if (_timer != null)
            {
                _timerEnabled = false;
                _timer.Enabled = false;
                _timer.Elapsed -= TimerElapsed!;
                _timer.Dispose();
            }

            _timer = null;
        }

        private async void TimerElapsed(object sender,
                                        ElapsedEventArgs e)
        {
            try
            {
                if (_timerEnabled)
                {
                    // Skipped after Stop, so an event that was already queued runs no callback.
                    await _timerElapsedAsync?.Invoke()!;
                }

                if (_timer != null)
                {
                    // Re-applies the flag after the callback, so a Stop during the callback leaves
                    // the timer off; the null check covers a Dispose during the callback.
                    _timer.Enabled = _timerEnabled;
                }
            }
            catch (Exception exception)
            {
                // Callback exceptions go to the action, since this async void handler has no
                // caller to receive them.
                _timerExceptedAction?.Invoke(exception);
            }
        }
    }
}
