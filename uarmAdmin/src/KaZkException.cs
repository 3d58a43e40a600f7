/*
 * A sealed exception type that carries only a message.
 */
using System;
using System.Runtime.Serialization;

namespace uarm.Admin
{
    [Serializable]
	public sealed class KaZkException : Exception {
		public KaZkException(string message) : base(message) { }
		/// <summary>
		/// Lets serialization rebuild the exception; private suffices because the class is sealed.
		/// </summary>
		private KaZkException(SerializationInfo info, StreamingContext context):base(info, context)
		{}
    }
}
