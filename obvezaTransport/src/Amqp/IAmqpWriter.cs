/*
 * Writer contract for AMQP that can also be closed.
 */
namespace obveza.Transport.Amqp
{
    public interface IAmqpWriter : IWriter
    {
        void Close();
    }
}
