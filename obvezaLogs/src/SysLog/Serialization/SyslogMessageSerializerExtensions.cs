namespace obveza.Logs.SysLog.Serialization
{
    using System.IO;

    using obveza.Logs.Properties;

    /// <summary>
    /// Методы-расширения для сериализации Syslog-сообщений.
    /// </summary>
    internal static class SyslogMessageSerializerExtensions
    {
        /// <summary>
        /// Сериализация и расчет длины полученных данных.
        /// </summary>
        /// <param name="parSerializer">Сериализатор</param>
        /// <param name="parMessage">Syslog-сообщение</param>
        /// <returns>Строка сериализованных данных</returns>
        public static byte[] Serialize(this ISyslogMessageSerializer parSerializer, SyslogMessage parMessage)
        {
            // Collects the whole serialized message into an array, which gives TCP octet counting
            // its byte length.
            byte[] bytes;
            using (MemoryStream stream = new MemoryStream())
            {
                parSerializer.Serialize(parMessage, stream);
                // Rewinds to the start, because Serialize leaves the position at the end.
                stream.Position = 0;
                bytes = new byte[stream.Length];
                // A single Read on a MemoryStream returns every remaining byte.
                stream.Read(bytes, 0, (int)stream.Length);
            }

            return bytes;
        }
    }
}
