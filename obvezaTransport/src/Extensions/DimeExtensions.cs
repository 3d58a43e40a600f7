/*
 * Packs and unpacks the two-record DIME envelope used for messages: the first record holds the
 * file name in ASCII and the last holds the payload. WrapBytes replaces an outgoing message's Data
 * with the envelope, and WrapBytesForClient does the same with GUID-based record ids. UnwrapBytes
 * restores the file name and payload of an incoming item, and falls back to the original bytes
 * when parsing fails.
 */
using System;
using System.IO;
using Microsoft.Web.Services2.Dime;

namespace obveza.Transport.Extensions {
    /// <summary>
    /// Методы Dime
    /// </summary>
    public static class DimeExtensions {
        /// <summary>
        /// MIME_TYPE
        /// </summary>
        public const String APPLICATION_DIME_TYPE = "appllication/dime";

        /// <summary>
        /// Оболочка DIME
        /// </summary>
        /// <param name="message">Сообщение, которое паковать</param>
        /// <param name="firstDimeId">ID первой записи (имя файла)</param>
        /// <param name="lastDimeId">ID последней записи данных</param>
        public static void WrapBytes(this AOutcomingMessage message, string firstDimeId, string lastDimeId) {
            using(var _stream = new MemoryStream()) {
                var dimeWriter = new DimeWriter(_stream);

                DimeRecord dimeRecord = dimeWriter.NewRecord(firstDimeId, APPLICATION_DIME_TYPE,
                    TypeFormat.MediaType);

                // A null or empty file name leaves the first record empty, and the unwrap side
                // then keeps the item's current Filename.
                if (!string.IsNullOrEmpty(message.Filename))
                {
                    var temp = System.Text.Encoding.ASCII.GetBytes(message.Filename);
                    dimeRecord.BodyStream.Write(temp, 0, temp.Length);
                }
                
                dimeRecord.Close();

                dimeRecord = dimeWriter.LastRecord(lastDimeId, APPLICATION_DIME_TYPE, TypeFormat.MediaType);
                dimeRecord.BodyStream.Write(message.Data, 0, message.Data.Length);
                dimeRecord.Close();

                message.Data = _stream.ToArray();
            }
        }

        /// <summary>
        /// Распаковка Dime оболочки
        /// </summary>
        /// <param name="item">Входящее сообщение</param>
        public static void UnwrapBytes(this SourceItem item) {
            // Null data means there is nothing to unpack, so the item is left unchanged.
            if(item.Data == null)
                return;

            byte[] _data = null;
            byte[] _origData = item.Data;
            try {
                using(var ms = new MemoryStream(item.Data)) {
                    string filename = string.Empty;
                    var reader = new DimeReader(ms);
                    DimeRecord record = reader.ReadRecord();

                    if(record != null) {
                        var nameBuf = new byte[record.ContentLength];
                        if(record.BodyStream.Read(nameBuf, 0, nameBuf.Length) > 0)
                            filename = System.Text.Encoding.ASCII.GetString(nameBuf);
                        record.Close();
                    }

                    record = reader.ReadRecord();
                    if(record != null) {
                        _data = new byte[record.ContentLength];
                        record.BodyStream.Read(_data, 0, record.ContentLength);
                        record.Close();
                    }

                    if(!string.IsNullOrEmpty(filename))
                        item.Filename = filename;

                    // If only one record is present, _data stays null and the original bytes are
                    // kept, although a file name from the first record is still applied.
                    item.Data = _data ?? _origData;
                }
            }
            catch {
                // Any exception, for example bytes that are not a DIME stream, leaves Data as the
                // original bytes and Filename unchanged, because Filename is only assigned after
                // both records are read.
                item.Data = _origData;
            }
        }
        /// <summary>
        /// Оболочка DIME для клиентов
        /// </summary>
        /// <param name="message">Сообщение, которое паковать</param>
        public static void WrapBytesForClient(this AOutcomingMessage message)
        {
            // The data record id is the GUID in its 32-digit "N" form, and the name record id is
            // the same value prefixed with "part_", matching the layout MqMessageSender writes.
            string dimeId = Guid.NewGuid().ToString("N");
            WrapBytes(message, "part_"+dimeId, dimeId);
        }

    }
}
