/*
 * Adds asynchronous reading and Close to IReaderBase for AMQP readers.
 */
using System.Threading.Tasks;
using obveza.Transport.ResultTypes;

namespace obveza.Transport.Amqp
{
    public interface IAmqpReader : IReaderBase
    {
        Task<ReceiveMessageResult> ReadFirstAsync();
        void Close();
    }
}
