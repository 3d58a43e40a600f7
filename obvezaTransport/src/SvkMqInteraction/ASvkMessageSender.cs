namespace obveza.Transport.SvkMqInteraction
{
	/// <summary>
	/// Работа с выходными сообщениями для обмена через ФЭБС
	/// </summary>
	public abstract class ASvkMessageSender : ASvkSource, IMessageSender
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		protected ASvkMessageSender(string uri, GateParameters gate_parameters)
			: base(uri, gate_parameters)
		{}

		/// <summary>
		/// Запись одного сообщения в транспорт
		/// </summary>
		/// <returns></returns>
		/// <exception cref="SvkTransportException">Ошибка работы программы, вызвана действиями пользователя или сетью</exception>
		public abstract ASendResult Put(AOutcomingMessage item);
	}

}
