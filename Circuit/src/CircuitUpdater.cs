/*
 * Drives the simulation from a highest-priority background thread that callers can start, pause,
 * resume and stop. Run creates the thread once and afterwards only re-arms the flags and signals
 * _wakeEvent. Pause clears _shouldRun, so the worker finishes its pass and blocks on that event.
 * Stop wakes and joins the worker before dropping its state. Each pass calls RunCircuitIfNeeded,
 * then waits 10 ms if LastFrameTime lies ahead of the clock and 50 ms otherwise.
 */
using System;
using System.Threading;
using MonoTouch.Foundation;

namespace Circuit
{
    public class CircuitUpdater
    {
        private const int SleepWhenBehindMilliseconds = 50;
        private const int SleepWhenAheadMilliseconds = 10;

        private readonly CirSim _circuit;
        private Thread _thread;
        private AutoResetEvent _wakeEvent;
        private AutoResetEvent _sleepEvent;
        private bool _shouldRun;
        private bool _shouldStop;
        private NSAutoreleasePool _pool;

        /// <summary>
        /// Seconds the view wants between redraws of the running circuit.
        /// </summary>
        public double UpdateInterval { get; set; }

        public CircuitUpdater(CirSim circuit)
        {
            _circuit = circuit;
        }

        public void Run()
        {
            if (_thread == null)
            {
                _thread = new Thread(RunThread);
                // Starts signaled, so the worker's first WaitOne returns at once.
                _wakeEvent = new AutoResetEvent(true);
                _sleepEvent = new AutoResetEvent(false);

                _shouldRun = true;
                _shouldStop = false;
                _thread.Priority = ThreadPriority.Highest;
                _thread.Start();
            }
            else
            {
                _shouldRun = true;
                _shouldStop = false;
                _wakeEvent.Set();
            }
        }

        public void Pause()
        {
            _shouldRun = false;
        }

        /// <summary>
        /// Needs an earlier Run. The wake lets a paused worker reach the _shouldStop check, so Join
        /// returns.
        /// </summary>
        public void Stop()
        {
            _shouldRun = false;
            _shouldStop = true;

            _wakeEvent.Set();
            _thread.Join();

            _wakeEvent = null;
            _sleepEvent = null;
            _pool.Dispose();
            _pool = null;
            _thread = null;
        }

        private void RunThread()
        {
            long sysTime = DateTime.Now.Ticks;
            _pool = new NSAutoreleasePool();

            while (!_shouldStop)
            {
                _wakeEvent.WaitOne();

                while (_shouldRun)
                {
                    _circuit.RunCircuitIfNeeded();

                    sysTime = DateTime.Now.Ticks;
                    int delay = (int)((_circuit.LastFrameTime - sysTime) / TimeSpan.TicksPerMillisecond);
                    int sleepTime = delay > 0 ? SleepWhenAheadMilliseconds : SleepWhenBehindMilliseconds;

                    // No member sets _sleepEvent, so this always times out and acts as a sleep.
                    _sleepEvent.WaitOne(sleepTime);
                }
            }
        }
    }
}
