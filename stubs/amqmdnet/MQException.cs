// Stand-in for the IBM MQ .NET client (IBM.WMQ in amqmdnet.dll): a failed call with its MQ
// completion and reason codes.
using System;

namespace IBM.WMQ
{
    public class MQException : Exception
    {
        public int CompletionCode { get; private set; }
        public int ReasonCode { get; private set; }

        public MQException(int completionCode, int reasonCode)
            : base("MQ call failed: CompletionCode = " + completionCode + ", ReasonCode = " + reasonCode)
        {
            CompletionCode = completionCode;
            ReasonCode = reasonCode;
        }
    }
}
