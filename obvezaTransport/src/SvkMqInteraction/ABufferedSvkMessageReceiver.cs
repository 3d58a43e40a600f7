/*
 * Base for receivers that serve items from a MessageBuffer, which is created with a reference to
 * this receiver. Subclasses supply browse, getData and Delete, and performAgain reloads the
 * buffer.
 */
using obveza.Transport.ResultTypes;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace obveza.Transport.SvkMqInteraction
{
	public abstract class ABufferedSvkMessageReceiver : ASvkSource, IBufferedMessageReceiver
	{
		protected MessageBuffer ReceivedItems;

		public abstract List<SourceItem> browse();

		public abstract GetMessageDataResult getData(SourceItem item);

		public abstract void Delete(SourceItem item);

		protected ABufferedSvkMessageReceiver(string uri, GateParameters gate_parameters)
			: base(uri, gate_parameters)
		{
			ReceivedItems = new MessageBuffer(this);
		}

		public void performAgain()
		{
			ReceivedItems.reload();
		}

		/// <summary>
		/// It is virtual, so subclasses can change how the next item is taken; by default the
		/// buffer decides.
		/// </summary>
		public virtual SourceItem GetNextItem(out GetMessageDataResult result)
		{
			return ReceivedItems.GetNextItem(out result);
		}

		public Task<ReceiveMessageResult> GetNextItemAsync()
		{
			// Runs synchronously and wraps the result in an already completed task, so no work
			// moves to another thread.
			SourceItem source_item = GetNextItem(out GetMessageDataResult get_data_result);
			var result = new ReceiveMessageResult(get_data_result, source_item);
			return Task.FromResult(result);
		}
	}
}
