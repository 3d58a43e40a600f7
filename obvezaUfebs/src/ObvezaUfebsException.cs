/*
 * Carries errors raised by the business objects, with the usual constructors for no message, a
 * message, a message with its cause, and serialized state.
 */
using System;

namespace obveza.Ufebs
{
    /// <summary>
    /// Исключение, описывающее ошибку в бизнес-объектах УФЭБС
    /// </summary>
    [Serializable]
    public class ObvezaUfebsException : Exception
    {
        public ObvezaUfebsException() { }
        public ObvezaUfebsException(string message) : base(message) { }
        public ObvezaUfebsException(string message, Exception innerException) 
            : base(message, innerException) { }
        /// <summary>
        /// Lets runtime serialization rebuild the exception from stored data.
        /// </summary>
        protected ObvezaUfebsException(
          System.Runtime.Serialization.SerializationInfo parInfo,
          System.Runtime.Serialization.StreamingContext parContext):base(parInfo, parContext) { }

    }
}
