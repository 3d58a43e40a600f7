using System;
using System.IO;
using System.Xml;
using obveza.Logs;

namespace obveza.Transport.Helpers {
    /// <summary>
    /// Методы для обработки данных, полученных от СВК
    /// </summary>
    public static class DataParsers {

        /// <summary>
        /// Разборщик данных из СВК на предмет информации о наименовании файла и его содержимом если оно было запаковано как информация
        /// </summary>
        /// <param name="targetItem">Элемент-приемник разобранной информации</param>
        /// <param name="sourceData">Исходный набор данных, полученный из СВК</param>
        public static void ParseData(SourceItem targetItem, byte[] sourceData) {
            // Any failure, including malformed XML or bad Base64, is only logged; the item then
            // keeps the raw bytes from the first assignment.
            try {
                targetItem.Data = sourceData;

                var _msgDoc = new XmlDocument();

                using(MemoryStream _msgStream = new MemoryStream(targetItem.Data)) {
                    _msgDoc.Load(_msgStream);

                    // The legacy file name wins; the correlation ID is used only when that element
                    // is absent or empty, and the name may end up null.
                    string _filename = FirstInnerTextOrDefault(_msgDoc, "props:LegacyTransportFileName");
                    if(String.IsNullOrEmpty(_filename))
                        _filename = FirstInnerTextOrDefault(_msgDoc, "props:CorrelationMessageID");

                    targetItem.Filename = _filename;

                    if(!String.IsNullOrEmpty(targetItem.Format)) {
                        // For INFO formats the payload is carried Base64-encoded inside the
                        // envelope body and replaces the whole XML as the data.
                        if(targetItem.Format.Contains("INFO")) {
                            String body = FirstInnerTextOrDefault(_msgDoc, "env:Body");
                            if(!String.IsNullOrEmpty(body)) {
                                targetItem.Data = Convert.FromBase64String(body);
                            }
                        }
                    }
                }
            }
            catch(Exception ex) {
                ObvezaLog.Print(LogMsgTypes.Error, "ParseData", ex.Message);
                ObvezaLog.Print(LogMsgTypes.Trace, "ParseData", ex.ToString());
            }
        }

        /// <summary>
        /// Получение данных (где бы они не находились - в файле, в памяти - не важно)
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static byte[] GetBytesData(AOutcomingMessage item) {
            // When DataInFile is set, Id holds the path of the file to read rather than an
            // identifier.
            if(item.DataInFile)
                return File.ReadAllBytes(item.Id);
            else
             return item.Data;
        }

        private static string FirstInnerTextOrDefault(XmlDocument source, string name) {
            XmlNodeList _list = source.GetElementsByTagName(name);

            // Matches on the qualified tag name as written, so the prefix in the document must be
            // exactly the one given.
            return _list.Count > 0 ? _list[0].InnerText : null;
        }
    }
}
