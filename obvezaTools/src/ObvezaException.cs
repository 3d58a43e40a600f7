/*
 * Two exception types, one derived from Exception and one from ApplicationException; each passes
 * its message and optional inner exception straight to the base constructor.
 */
using System;

namespace obveza.Tools
{
    public class ObvezaException : Exception
    {
        public ObvezaException(string message) : base(message) { }
        public ObvezaException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class ObvezaApplicationException : ApplicationException
    {
        public ObvezaApplicationException(string message) : base(message) { }
        public ObvezaApplicationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
