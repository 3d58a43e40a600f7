using System;

namespace obveza.Transport.SvkMqInteraction
{
	/// <summary>
	/// Набор хостов для резервирования транспортного соединения
	/// </summary>
	public abstract class AHostReserveList
	{
		/// <summary>
		/// Адрес основного хоста
		/// </summary>
		public readonly string MainAddress;

		/// <summary>
		/// Cобытие об изменении адреса хоста
		/// </summary>
		public event Action<string> HostChangedEvent;

		/// <summary>
		/// Количество всех адресов
		/// </summary>
		public int Length => ReservedAddresses.Length + 1;

		/// <summary>
		/// Блокировка доступа к индексу из разных потоков
		/// </summary>
		protected object HostIndexLock = new object();

		/// <summary>
		/// Массив адресов резервных хостов
		/// </summary>
		protected readonly string[] ReservedAddresses = new string[0];

		/// <summary>
		/// Индекс резервного хоста
		/// </summary>
		protected int ReservedHostIndex = -1;

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="main_address"></param>
		/// <param name="reserved_addresses"></param>
		protected AHostReserveList(string main_address, string reserved_addresses)
		{
			MainAddress = main_address;

			// A null, empty or whitespace-only list leaves the reserve array empty, so only the
			// main host is ever used.
			if (!string.IsNullOrEmpty(reserved_addresses?.Trim()))
			{
				// Entries are not trimmed and empty entries are kept, so "a;;b" yields three
				// hosts, the middle one being an empty string.
				ReservedAddresses = reserved_addresses.Split(';');
			}
		}

		/// <summary>
		/// Возвращает текущий хост
		/// </summary>
		/// <returns></returns>
		public string GetCurrentHost()
		{
			lock (HostIndexLock)
			{
				// Index -1 means the main host; 0 and up index the reserve array.
				return ReservedHostIndex == -1
				       	? MainAddress
				       	: ReservedAddresses[ReservedHostIndex];
			}
		}
        /// <summary>
		/// Выбор следующего хоста из резервного списка
		/// </summary>
		/// <returns></returns>
		public string ChooseNextHost()
		{
			lock (HostIndexLock)
			{
				// The cycle is main, then each reserve in order, then back to main; with two
				// reserves the index goes -1, 0, 1, -1.
				ReservedHostIndex++;

				if (ReservedHostIndex >= ReservedAddresses.Length)
				{
					ReservedHostIndex = -1;
				}

				// The event is raised while the lock is held, so a handler runs inside it and sees
				// the new index.
				hostChanged();
			}

			// Read after the lock is released, so another thread may switch hosts in between and a
			// different host can be returned than the one just announced.
			return GetCurrentHost();
		}

		/// <summary>
		/// Выбор основного хоста
		/// </summary>
		/// <returns></returns>
		public string ChooseMainHost()
		{
			lock (HostIndexLock)
			{
				ReservedHostIndex = -1;

				// The event fires even when the main host was already current.
				HostChangedEvent?.Invoke(MainAddress);

				return MainAddress;
			}
		}

		/// <summary>
		/// Вызывает событие с новым хостомм
		/// </summary>
		protected void hostChanged()
		{
			HostChangedEvent?.Invoke(GetCurrentHost());
		}

	}

}
