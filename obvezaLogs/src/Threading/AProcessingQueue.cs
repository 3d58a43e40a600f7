namespace obveza.Logs.Threading
{
    using System.Collections.Concurrent;
    using System.Threading;

    /// <summary>
    /// Очередь обработки объектов.
    /// </summary>
    /// <typeparam name="T">Тип обработки объекта</typeparam>
    public abstract class AProcessingQueue<T>
        : AThreadable where T : class
    {
        /// <summary>
        /// Семафор очереди.
        /// </summary>
        private readonly Semaphore _queueSemaphore;

        /// <summary>
        /// Событие отметки опустошения очереди.
        /// </summary>
        private readonly AutoResetEvent _emptyEvent;

        /// <summary>
        /// Очередь.
        /// </summary>
        private readonly ConcurrentQueue<T> _queue = new ConcurrentQueue<T>();

        /// <summary>
        /// Конструктор AProcessingQueue.
        /// </summary>
        /// <param name="parThreadName">имя потока обработки</param>
        protected AProcessingQueue(string parThreadName = "AProcessingQueue<T>")
            : base(parThreadName)
        {
            // Counts items waiting in the queue. It starts at zero, so the worker blocks until
            // Push releases it. The maximum is int.MaxValue, so Release does not throw on a large
            // backlog.
            _queueSemaphore = new Semaphore(0, int.MaxValue);
            _emptyEvent = new AutoResetEvent(false);
        }

        /// <inheritdoc />
        protected override bool _threadIteration()
        {
            // Raised just before the worker blocks, so a caller of WaitUntilEmpty is released
            // only once every pushed item has been taken.
            if (_queue.Count == 0)
            {
                // Если очередь пустая, то флаг "очередь пуста" поднимается
                _emptyEvent.Set();
            }

            // Ожидание появления элемента в очереди
            if (!_queueSemaphore.WaitOne())
            {
                return true;
            }

            // Сброс флага "очередь пуста"
            _emptyEvent.Reset();

            // В обработку попадают только не null элементы
            T value;
            // A null item still uses up one semaphore count but is never processed. Stop relies on
            // this to wake the worker.
            if (_queue.TryDequeue(out value) && value != null)
            {
                _queueProcess(value);
            }

            return true;
        }

        /// <summary>
        /// Процесс обработки объекта из очереди.
        /// </summary>
        /// <param name="parObject">Объект</param>
        protected abstract void _queueProcess(T parObject);

        #region Accessors

        /// <summary>
        /// Ждет, пока очередь станет пуста.
        /// </summary>
        /// <param name="parTimeout">таймаут в мс</param>
        /// <returns>true - очередь пуста; false - очередь не пуста</returns>
        public bool WaitUntilEmpty(int parTimeout = -1)
        {
            // This is an AutoResetEvent, so one signal releases only one waiting caller. The call
            // returns false when the timeout ends first.
            return _emptyEvent.WaitOne(parTimeout);
        }

        /// <summary>
        /// Добавление нового объекта в очередь.
        /// </summary>
        /// <param name="parObject">Объект</param>
        public void Push(T parObject)
        {
            _queue.Enqueue(parObject);
            // Сброс флага "очередь пуста" до того, как рабочий поток заберёт элемент
            _emptyEvent.Reset();
            // Release comes after Enqueue, so a woken worker always finds an item to take.
            _queueSemaphore.Release();
        }

        /// <summary>
        /// Очистка очереди.
        /// </summary>
        public void Clean()
        {
            // The count is read once at the start, so items pushed during cleaning stay queued.
            // One semaphore count is consumed per removed item to keep both counts equal.
            for (int i = _queue.Count; i > 0; --i)
            {
                _queueSemaphore.WaitOne();

                T item; 
                _queue.TryDequeue(out item);
            }
        }

        public override void Stop()
        {
            base.Stop();
            // base.Stop only sets the exit flag. The pushed null wakes a worker blocked on the
            // semaphore so that it can see the flag.
            Push(null); // чтобы выйти из ожидания
        }

        #endregion
    }
}
