/*
 * Sends an outgoing message to an MQ queue through MqWriter, optionally wrapping its bytes in a
 * two-record DIME envelope first. Put takes the bytes from memory or from the file named by the
 * message Id, builds the envelope when the DIME flag is set, and passes the message and the
 * resulting bytes to MqWriter.Write.
 */
using System;
using System.IO;
using obveza.Transport.ClientMqInteraction.Transport;
using obveza.Transport.Helpers;
using Microsoft.Web.Services2.Dime;

namespace obveza.Transport.ClientMqInteraction {
    /// <summary>
    /// Помещение сообщения в очередь MQ
    /// </summary>
    public class MqMessageSender : AMessageSender {
        private readonly MqWriter _mqWriter;
        private readonly bool _useDime;

        public MqMessageSender(String uri, bool useDime) : base(uri) {
            _mqWriter = new MqWriter(uri);
            _useDime = useDime;
        }


        /// <summary>
        /// Закрытие интерфейса транспорта
        /// </summary>
        public override void Close() {
            _mqWriter.close();
        }

        public override ASendResult Put(AOutcomingMessage item) {
            byte[] _data = DataParsers.GetBytesData(item);

            if(_useDime)
                using(var ms = new MemoryStream()) {
                    var writer = new DimeWriter(ms);
                    String id = Guid.NewGuid().ToString("N");
                    // The first record carries only the file name as ASCII, and its id is "part_"
                    // plus the same GUID that names the second record. BufferedMqReceiver reads
                    // this first record back as the file name and the second as the payload.
                    DimeRecord record = writer.NewRecord("part_" + id, "appllication/dime", TypeFormat.MediaType);
                    if (!string.IsNullOrEmpty(item.Filename))
                    {
                      var temp = System.Text.Encoding.ASCII.GetBytes(item.Filename);
                      record.BodyStream.Write(temp, 0, temp.Length);
                    }
                    
                    record.Close();

                    record = writer.LastRecord(id, "appllication/dime", TypeFormat.MediaType);
                    record.BodyStream.Write(_data, 0, _data.Length);
                    record.Close();

                    _data = ms.ToArray();
                }

            return _mqWriter.Write(item, _data);
        }
    }
}
