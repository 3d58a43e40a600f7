/*
 * Builds storage exceptions whose message is the text TStorage.getErrorText returns for a numeric
 * code, optionally followed by extra text in parentheses and an inner exception; one constructor
 * takes a ready message, and the protected one supports deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace uarm.Stg
{
    [Serializable]
    public class StorageException : Exception
    {
        /// <summary>
        /// A code outside the error-text table does not throw; getErrorText returns a generic text
        /// that includes the number.
        /// </summary>
        public StorageException(int nCode)
            : base(TStorage.getErrorText(nCode))
        {
            ;
        }

        /// <summary>
        /// No space is added before the parentheses: code 4 with "abc" gives the record-not-found
        /// text immediately followed by "(abc)".
        /// </summary>
        public StorageException(int nCode, string strText) 
            : base(TStorage.getErrorText(nCode) + string.Format("({0})", strText))
        {
        }

        public StorageException(int nCode, Exception innerException)
            : base(TStorage.getErrorText(nCode), innerException)
        {
            ;
        }

        public StorageException(int nCode, string strText, Exception innerException)
            : base(TStorage.getErrorText(nCode) + string.Format("({0})", strText), innerException)
        {
        }

        public StorageException(string strMsg)
            : base(strMsg)
        {
        }

        protected StorageException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
