/*
 * A sealed exception type that carries a message and an optional inner exception. The private
 * serialization constructor lets runtime serialization restore it.
 */
using System;
using System.Runtime.Serialization;

namespace uarm.Common.Tools
{
    [Serializable]
    public sealed class GalvafenException : Exception
    {
        public GalvafenException(String message)
            : base(message)
        {
        }

        public GalvafenException(String msg, Exception inner_exception)
            : base(msg, inner_exception)
        {
        }

        private GalvafenException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        
    }
}
