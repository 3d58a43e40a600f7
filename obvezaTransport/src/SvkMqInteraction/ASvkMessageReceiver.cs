using obveza.Transport.ResultTypes;
using System.Threading.Tasks;

namespace obveza.Transport.SvkMqInteraction
{
	/// <summary>
	/// Работа со входящими сообщениями для обмена через ФЭБС
	/// </summary>
	public abstract class ASvkMessageReceiver : ASvkSource, IMessageReceiver
	{
		/// <summary>
		/// Коннектор с реализцией алгоритмов конкретного типа очереди сообщений
		/// </summary>
		protected readonly IReader Reader;

		/// <summary>
		/// Имя протокола, которое используется для логирования времени выполнения алгоритмов
		/// </summary>
		protected abstract string ProtocolName { get; }

		/// <inheritdoc />
		public abstract void Delete(SourceItem item);

		/// <summary>
		/// Урл источника
		/// </summary>
		public override string UriSource => Reader.UriSource;

		/// <summary>
		/// Конструктор
		/// </summary>
		protected ASvkMessageReceiver(string uri, GateParameters gate_parameters, IReader reader)
			: base(uri, gate_parameters)
		{
			Reader = reader;
		}

		/// <summary>
		/// Получение сообщения из очереди
		/// </summary>
		public virtual SourceItem GetNextItem(out GetMessageDataResult result)
		{
			var inner_result = new GetMessageDataResult();

			SourceItem item = null;

			// The lambda runs through doQuery under the name "<ProtocolName>.readFirst", which is
			// used for timing logs.
			doQuery(ProtocolName + ".readFirst", () =>
			{
				item = Reader.ReadFirst(inner_result);

				if (item == null)
				{
					// No message is reported through NoNextMessage rather than by an exception;
					// the returned item is null.
					inner_result.NoNextMessage = true;

					return;
				}

				if (item.Data == null)
				{
					// Callers can rely on Data being non-null for any returned item.
					item.Data = new byte[0];
				}

				inner_result.DataRead = true;
			});

			// The outer result is assigned only after doQuery returns, so an exception from
			// doQuery leaves the out value unassigned for the caller.
			result = inner_result;

			return item;
		}

		/// <inheritdoc />
		public Task<ReceiveMessageResult> GetNextItemAsync()
		{
			// The work is synchronous; the task is already completed when returned.
			var result = GetNextItem(out var message_data_result);
			return Task.FromResult(
				new ReceiveMessageResult(message_data_result, result)
			);
		}
	}

}
