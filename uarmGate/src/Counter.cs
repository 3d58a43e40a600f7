using System.Threading;

namespace uarm.Gate 
{
    /// <summary>
    /// Счетчик.
    /// </summary>
    public class Counter 
    {
		/// <summary>
		/// Текущее значение.
		/// </summary>
		private int _value;

        /// <summary>
        /// Инкремент.
        /// </summary>
        public void inc()
        {
			// Atomic, so concurrent increments are never lost.
			Interlocked.Increment(ref _value);
        }

        /// <summary>
        /// Декремент.
        /// </summary>
        public void dec()
        {
			// The check and the decrement are separate steps, so two racing calls at 1 can both
			// pass and leave -1.
			if(_value > 0)
				Interlocked.Decrement(ref _value);
        }

        /// <summary>
        /// Геттер.
        /// </summary>
        /// <returns>Текущее значение счетчика.</returns>
        public int get()
        {
            // Plain read of the field, without Interlocked or volatile.
            return _value;
        }
    }
}
