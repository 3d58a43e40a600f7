using System;
using obveza.Logs;

namespace obveza.Transport.SvkMqInteraction
{

	/// <summary>
	/// Общий слой для методов записи в объекте типа MQ
	/// </summary>
	public abstract class ASvkMqWriter : SvkMqTransport, ISvkWriter
	{
		/// <summary>
		/// Создаёт массив байт из переданного сообщения
		/// </summary>
		/// <param name="item">Данные для записи в файл</param>
		protected abstract byte[] makeData(AOutcomingMessage item);

		/// <summary>
		/// Конструктор
		/// </summary>
		protected ASvkMqWriter(string uri, SvkConfig svkPrm, AHostReserveList host_reserve_list)
			: base(uri, svkPrm, host_reserve_list)
		{
			// A writer only uses the output queue taken from the URI.
			ConnectionParameters.OutputQueue = UriParameters.Queue;
		}

		/// <summary>
		/// записывает пакет в транспорт, данные транспорта уже указаны в params
		/// </summary>
		public bool write(AOutcomingMessage item, SvkSendResult result)
		{
			byte[] message_data;
			DateTime time_start = DateTime.UtcNow;

			// Прописывем данные сообщения
			try
			{
				message_data = makeData(item);
				// Length is set before the put, so it stays filled even when the write then fails.
				result.Length = message_data.Length;

				// Запись сообщения в очередь
				callMethodWithConnection(() =>
				{
					Connection.putMessage(item.Format,
						message_data);
				});

				result.TimeOfOperation = DateTime.UtcNow - time_start;

				return true;
			}
			catch (Mq.MqException e)
			{
				throw new SvkTransportException(e.Message);
			}
		}
	}

}
