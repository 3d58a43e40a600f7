using System.Collections.Generic;
using obveza.Transport.ResultTypes;
using System.Threading.Tasks;

namespace obveza.Transport
{
	/// <summary>
	/// abstract base class for all input message sources
	/// </summary>
	public abstract class ABufferedMessageReceiver : ASource, IBufferedMessageReceiver
	{
		/// <summary>
		/// Message buffer stored last records from browse()
		/// </summary>
		protected MessageBuffer ReceivedItems;

		/// <summary>
		/// construct source with the source URI
		/// </summary>
		/// <param name="uri">The URI</param>
		protected ABufferedMessageReceiver(string uri): base(uri)
		{
			// The buffer keeps a reference to this receiver so it can call back browse() and
			// getData().
			ReceivedItems = new MessageBuffer(this);
		}

		/// <summary>
		/// Call browse in all subclasses for repeat receiving
		/// </summary>
		public void performAgain()
		{
			// Only flags the buffer. The next GetNextItem call browses the source again instead of
			// continuing the old list.
			ReceivedItems.reload();
		}

		/// <summary>
		/// browse source for input messages
		/// </summary>
		/// <returns>list of source items referring to input messages</returns>
		public abstract List<SourceItem> browse();
		/// <summary>
		/// get output message from source item
		/// </summary>
		/// <param name="item">The source item</param>
		/// <returns>Result of message retrieval</returns>
		public abstract GetMessageDataResult getData(SourceItem item);
		/// <summary>
		/// delete message from source
		/// </summary>
		/// <param name="item">the source item</param>
		public abstract void Delete(SourceItem item);

		/// <summary>
		/// Returns the next buffered item with its data. Returns null at the end of a batch, and
		/// NoNextMessage is set only when a fresh browse found nothing.
		/// </summary>
		public SourceItem GetNextItem(out GetMessageDataResult result)
		{
			return ReceivedItems.GetNextItem(out result);
		}

		/// <summary>
		/// Method for use in GatewayService.ReceiveMessage
		/// </summary>
		public Task<ReceiveMessageResult> GetNextItemAsync()
		{
			SourceItem sourceItem = GetNextItem(out var getMessageDataResult);
			// Runs synchronously; the returned task is already completed.
			return Task.FromResult(new ReceiveMessageResult(getMessageDataResult, sourceItem));
		}
	}
}
