namespace obveza.Transport.ResultTypes
{
	/// <summary>
	/// Результат получения сообщения из ИЭС
	/// </summary>
	public sealed class ReceiveMessageResult : GetMessageDataResult
	{
		/// <summary>
		/// Собственно само сообщение, полученное от ИЭС
		/// </summary>
		public SourceItem SourceItem { get; }

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="sourceItem">Собственно само сообщение, полученное от ИЭС</param>
		public ReceiveMessageResult(SourceItem sourceItem)
		{
			SourceItem = sourceItem;
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="that">Результат получения сообщения из ИЭС</param>
		/// <param name="sourceItem">Собственно само сообщение, полученное от ИЭС</param>
		public ReceiveMessageResult(GetMessageDataResult that, SourceItem sourceItem)
			: this(sourceItem)
		{
			// The fields are copied one by one, so a field later added to GetMessageDataResult is
			// not carried over unless it is added here too.
			DataRead = that.DataRead;
			NoNextMessage = that.NoNextMessage;
			TimeOfOperation = that.TimeOfOperation;
		}
	}
}
