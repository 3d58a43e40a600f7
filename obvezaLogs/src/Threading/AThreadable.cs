namespace obveza.Logs.Threading
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// Базовый класс для работы с потоками.
    /// </summary>
    public abstract class AThreadable : IDisposable
    {
        /// <summary>
        /// Поток обработки.
        /// </summary>
        private readonly Thread _thread;

        /// <summary>
        /// Флаг окончания работы потока.
        /// </summary>
        private bool _exit;
        
        /// <summary>
        /// Событие паузы.
        /// </summary>
        private readonly ManualResetEvent _pauseEvent;

        /// <summary>
        /// Событие запуска потока.
        /// </summary>
        private readonly ManualResetEvent _startEvent;

        /// <summary>
        /// Событие остановки потока.
        /// </summary>
        private readonly ManualResetEvent _stopEvent;

        /// <summary>
        /// Перечень потоков.
        /// </summary>
        private static List<AThreadable> _threads = new List<AThreadable>();

        /// <summary>
        /// Конструктор AThreadable.
        /// </summary>
        /// <param name="parThreadName">имя потока обработки</param>
        protected AThreadable(string parThreadName = "AThreadable Thread")
        {
            // The thread is created but not started here. A Thread can be started only once, so
            // Start succeeds at most once per instance.
            _thread = new Thread(_threadProcess);
            _thread.Name = parThreadName;

            _startEvent = new ManualResetEvent(false);
            _stopEvent = new ManualResetEvent(false);

            // The event is created unsignaled and then set, so a new thread runs unpaused.
            _pauseEvent = new ManualResetEvent(false);
            _pauseEvent.Set();
        }

        /// <summary>
        /// Главный цикл потока.
        /// </summary>
        private void _threadProcess()
        {
            // Set before the first iteration, so WaitUntilStarted returns once the thread body
            // has begun.
            _startEvent.Set();

            while (!_exit)
            {
                // While paused, the thread blocks here. Stop releases the pause, and the exit flag
                // is checked again before the next iteration.
                _pauseEvent.WaitOne();
                if (_exit)
                {
                    break;
                }
                // Returning false from an iteration ends the loop just as the exit flag does.
                if (!_threadIteration())
                {
                    break;
                }
            }

            // Set on every normal exit from the loop. WaitUntilStopped waits for it.
            _stopEvent.Set();
        }

        /// <summary>
        /// Одна итерация потока.
        /// </summary>
        /// <returns>завершение потока: true - продолжить работу, false - прерваться</returns>
        protected abstract bool _threadIteration();

        #region Threads accessors

        /// <summary>
        /// Запуск данного потока.
        /// </summary>
        public virtual void Start()
        {
            // Only Running is rejected. A started thread that is blocked reports WaitSleepJoin
            // instead.
            if (_thread.ThreadState == ThreadState.Running)
            {
                throw new ThreadingException(obveza.Logs.Properties.Resource.StillRunningException);
            }

            _thread.Start();
            // Registered after a successful start, so StopAllThreads only sees started threads.
            _threads.Add(this);
        }

        /// <summary>
        /// Остановка данного потока.
        /// </summary>
        public virtual void Stop()
        {
            // Stop raises the flag and releases a pause. The thread ends after its current
            // iteration returns, so an iteration that blocks must be woken by the subclass. Any
            // other state throws, including never started or already ended.
            switch (_thread.ThreadState)
            {
                case ThreadState.Running:
                case ThreadState.WaitSleepJoin:
                    _exit = true;
                    _pauseEvent.Set();
                    // Removal here is what lets the StopAllThreads loop make progress.
                    _threads.Remove(this);
                    break;
                default:
                    throw new ThreadingException(obveza.Logs.Properties.Resource.NotRunningException);
            }
        }

        /// <summary>
        /// Пауза для данного потока.
        /// </summary>
        public virtual void Pause()
        {
            if (!_pauseEvent.Reset())
            {
                throw new ThreadingException(obveza.Logs.Properties.Resource.CantResetPauseEvent);
            }
        }

        /// <summary>
        /// Резюме для данного потока.
        /// </summary>
        public virtual void Resume()
        {
            if (!_pauseEvent.Set())
            {
                throw new ThreadingException(obveza.Logs.Properties.Resource.CantSetPauseEvent);
            }
        }

        /// <summary>
        /// Ждет, пока поток будет запущен.
        /// </summary>
        /// <param name="parTimeout">таймаут в мс</param>
        /// <returns>true - поток запущен; false - поток запустить не удалось</returns>
        public bool WaitUntilStarted(int parTimeout = -1)
        {
            return _startEvent.WaitOne(parTimeout);
        }

        /// <summary>
        /// Ждет, пока поток будет остановлен.
        /// </summary>
        /// <param name="parTimeout">таймаут в мс</param>
        public void WaitUntilStopped(int parTimeout = -1)
        {
            _stopEvent.WaitOne(parTimeout);

            // After the stop signal or the timeout, this waits up to 5 more seconds for the thread
            // to exit. After that the thread is aborted.
            if (!_thread.Join(TimeSpan.FromSeconds(5)))
            {
                _thread.Abort();
            }
        }

        /// <summary>
        /// Проверяет, запущен ли поток.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsRunning()
        {
            // A thread blocked in a wait reports WaitSleepJoin, so this returns false while it
            // waits, even though it has not ended.
            return (_thread.ThreadState == ThreadState.Running);
        }

        /// <summary>
        /// The states in which Stop accepts the thread.
        /// </summary>
        private bool IsStoppable => _thread.ThreadState == ThreadState.Running || _thread.ThreadState == ThreadState.WaitSleepJoin;

        #endregion

        #region Implementation of IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Освобождает все ресурсы, используемые текущим экземпляром класса AThreadable.
        /// </summary>
        /// <param name="disposing">true, чтобы освободить управляемые и неуправляемые ресурсы; false, чтобы освободить только неуправляемые ресурсы.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && IsStoppable)
            {
                // Stop throws if the thread is neither Running nor WaitSleepJoin, so it is called
                // only for a thread in one of those states.
                Stop();
            }
        }

        #endregion

        /// <summary>
        /// Останавливает все созданные потоки.
        /// </summary>
        public static void StopAllThreads()
        {
            // Each Stop removes its entry, so the loop shrinks the list. Threads that have already
            // ended are dropped from the list without Stop.
            while (_threads.Count != 0)
            {
                var thread = _threads.First();
                if (thread.IsStoppable)
                {
                    thread.Stop();
                }
                else
                {
                    _threads.Remove(thread);
                }
                thread.WaitUntilStopped();
            }
        }
    }
}
