namespace obveza.Transport
{
	/// <summary>
	/// abstract base class for all message sources and targets
	/// </summary>
	public abstract class ASource: IMessageSource
	{
		/// <summary>
		/// Assigned once by the constructor. It is virtual so subclasses may report a different
		/// URI.
		/// </summary>
		public virtual string UriSource { get; }

		/// <summary>
		/// construct source or target with the source URI
		/// </summary>
		/// <param name="uri">The URI</param>
		protected ASource(string uri) { UriSource = uri; }
		/// <summary>
		/// close source (need for SOAP)
		/// </summary>
		public abstract void Close();
	}
}
