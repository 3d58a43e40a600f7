/*
 * Hands out items one at a time from the list returned by the receiver's browse, and fetches each
 * item's data through getData. It calls browse again when the current list is used up or when
 * reload has been requested.
 */
using System.Collections.Generic;

namespace obveza.Transport
{
	public class MessageBuffer
	{
		private readonly IBufferedMessageReceiver MessageReceiver;

		protected List<SourceItem> ReceivedItems = new List<SourceItem>();

		protected List<SourceItem>.Enumerator ReceivedListEnumerator;

		/// <summary>
		/// if true - ReceivedItems will be renewal
		/// </summary>
		private bool NeedReload;

		internal MessageBuffer(IBufferedMessageReceiver message_receiver)
		{
			this.MessageReceiver = message_receiver;
		}

		internal SourceItem GetNextItem(out GetMessageDataResult result)
		{
			result = new GetMessageDataResult();
			// получим номер записи из очереди
			if (ReceivedListEnumerator.Current == null || NeedReload)
			{
				NeedReload = false;
				ReceivedItems = MessageReceiver.browse();
				// сообщений для передачи нет
				if (ReceivedItems.Count == 0)
				{
					result.NoNextMessage = true;
				}
				ReceivedListEnumerator = ReceivedItems.GetEnumerator();
			}

			if (!ReceivedListEnumerator.MoveNext())
				return null;

			result = MessageReceiver.getData(ReceivedListEnumerator.Current);
			return ReceivedListEnumerator.Current;
		}

		internal void reload()
		{
			NeedReload = true;
		}
	}
}
