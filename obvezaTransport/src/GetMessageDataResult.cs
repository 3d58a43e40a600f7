/*
 * Reports one message read: whether data arrived, how long it took, and whether no next message
 * exists.
 */
using System;

namespace obveza.Transport
{
    public class GetMessageDataResult
    {
        public bool DataRead { get; set; }
        public TimeSpan TimeOfOperation { get; set; }
        public bool NoNextMessage { get; set; }
    }
}
