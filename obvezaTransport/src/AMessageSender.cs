namespace obveza.Transport
{
	/// <summary>
	/// abstract base class for all output message targets
	/// </summary>
	public abstract class AMessageSender : ASource, IMessageSender
	{
		/// <summary>
		/// construct target with the target URI
		/// </summary>
		/// <param name="uri">The URI</param>
		protected AMessageSender(string uri): base(uri)
		{
		}

		/// <summary>
		/// Sends one outgoing message; the outcome is reported in the returned result, not thrown.
		/// </summary>
		public abstract ASendResult Put(AOutcomingMessage item);
	}
}
