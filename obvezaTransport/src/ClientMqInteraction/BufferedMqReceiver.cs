using System;
using System.Collections.Generic;
using System.IO;
using obveza.Logs;
using obveza.Transport.ClientMqInteraction.Transport;
using Microsoft.Web.Services2.Dime;

namespace obveza.Transport.ClientMqInteraction {
    /// <summary>
    /// Получение очереди сообщений путём обращения к MQ-серверу.
    /// При каждом получении списка извлекаются только новые сообщения.
    /// Из списка можно получить имя файла и реальные данные,
    /// при этом собственно получение файла происходит ВНЕ буферизированной очереди.
    /// Это происходит для того, чтобы не блокировать буфер надолго (на время обработки
    /// кода)
    /// </summary>
    public class BufferedMqReceiver : ABufferedMessageReceiver {
        /// <summary>
        /// Lists and reads messages from an MQ queue; getData can also unpack the same two-record
        /// DIME layout that WrapBytes produces.
        /// </summary>
        private readonly MqReader _mqReader;

        /// <summary>
        /// Флаг, означающий, что данные упакованы в DIME. Если запись немассовая,
        /// то следует использовать вторую запись из DIME оболочки.
        /// </summary>
        private readonly bool _useDime;

        public BufferedMqReceiver(string uri, bool useDime) : base(uri) {
            _mqReader = new MqReader(uri);
            _useDime = useDime;
        }

        /// <summary>
        /// Получение списка всех новых сообщений
        /// </summary>
        /// <returns>Список новых сообщений. Механизм синхронизации
        /// не должен захватывать список как унаследованный!</returns>
        public override List<SourceItem> browse() {
            var result = new List<SourceItem>();
            ObvezaLog.Print(LogMsgTypes.Trace, "wmq.browse", "Получение списка сообщений");

            try {
                // A browse failure is logged and yields an empty list, so callers cannot tell an
                // error from an empty queue.
                result = _mqReader.BrowseAll();
            }
            catch(Exception e) {
                ObvezaLog.Print(LogMsgTypes.Error, "wmq.browse", "Ошибка получения списка сообщений: " + e.Message);
                ObvezaLog.Print(LogMsgTypes.Trace, "wmq.browse", e.ToString());
            }
            ObvezaLog.Print(LogMsgTypes.Trace, "wmq.browse", string.Format("Получен список из {0} сообщений", result.Count));

            return result;
        }

        /// <summary>
        /// Получение данных входящего сообщения
        /// </summary>
        /// <param name="item">Входящее сообщение (возвращается методом)</param>
        /// <returns>True если данные получены, иначе False</returns>
        public override GetMessageDataResult getData(SourceItem item) {
            var result = new GetMessageDataResult();

            // Любое сообщение получается целиком - в т.ч. и имя файла
            //  поэтому в части файлового буфера имя файла уже определено
            _mqReader.Read(item, result);

            byte[] data = item.Data;

            byte[] _file = data;
            // Record one holds the file name and record two the payload; if parsing fails the raw
            // message bytes are used as they are.
            if(_useDime) {
                string filename = null;
                // Assumes Read filled item.Data; a null value makes the MemoryStream constructor
                // throw outside the try.
                using(var ms = new MemoryStream(data)) {
                    try {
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
                            _file = new byte[record.ContentLength];
                            record.BodyStream.Read(_file, 0, record.ContentLength);
                            record.Close();
                        }
                        // The name is set only when parsing reached this point, so a partial
                        // failure keeps the previous name.
                        if(!string.IsNullOrEmpty(filename))
                            item.Filename = filename;
                    }
                    catch {
                        _file = data;
                    }
                }
            }

            item.Data = _file;

            // Always true once Read returns, whatever the DIME outcome.
            result.DataRead = true; // для совместимости с механизмом больших данных

            return result;
        }

        /// <summary>
        /// Удаление входящего сообщения
        /// </summary>
        /// <param name="item">Входящее сообщение</param>
        public override void Delete(SourceItem item) {
            // Removal is left entirely to the reader; nothing is removed when data is read.
            _mqReader.Delete(item);
        }

        /// <summary>
        /// Закрытие интерфейса транспорта
        /// </summary>
        public override void Close() {
            _mqReader.close();
        }
    }
}
