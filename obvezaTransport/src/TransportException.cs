/*
 * Serializable, sealed exception for transport errors, with an optional inner exception; the
 * private constructor serves deserialization.
 */
using System;

namespace obveza.Transport
{
	[Serializable()]
	public sealed class TransportException : Exception
	{
		public TransportException(string message)
			: base(message)
		{

		}

		public TransportException(string message, Exception inner_exception)
			: base(message, inner_exception)
		{

		}

		TransportException(System.Runtime.Serialization.SerializationInfo info,
		 System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
