namespace obveza.Logs.SysLog.Serialization
{
    using System.Linq;
    using System.Text;
    using System.IO;
    using System.IO.Compression;

    /// <summary>
    /// Сериализатор в локальный файл.
    /// </summary>
    internal class SyslogLocalMessageSerializer 
        : SyslogMessageSerializerBase, ISyslogMessageSerializer
    {
        /// <summary>
        /// Свойство, возвращающее кодировку вывода.
        /// </summary>
        public Encoding Encoding { get; set; }

        /// <summary>
        /// Конструктор по умолчанию сериализатора локальных сообщений.
        /// </summary>
        public SyslogLocalMessageSerializer()
            : this(false)
        {}

        /// <summary>
        /// Конструктор сериализатора локальных сообщений.
        /// </summary>
        /// <param name="parUseBOM">Использовать ли BOM</param>
        public SyslogLocalMessageSerializer(bool parUseBOM)
        {
            // The BOM flag only affects GetPreamble. GetBytes never writes a BOM.
            this.Encoding = new UTF8Encoding(parUseBOM);
        }

        /// <summary>
        /// Сериализация Syslog-сообщения в поток.
        /// </summary>
        /// <param name="parMessage">Syslog-сообщение</param>
        /// <param name="parStream">Поток для записи</param>
        public void Serialize(SyslogMessage parMessage, Stream parStream)
        {
            // Uses only the first element of Message and joins its values with ": " in dictionary
            // order. A null Message or a missing first element gives an empty array.
            var strings = parMessage.Message?.FirstOrDefault()?.Parameters.Values.ToArray() ?? new string[] {};
            var res = string.Join(": ", strings);

            // When there are no values, nothing is written and the output is empty.
            if (!string.IsNullOrEmpty(res))
            {
                var bytes = Encoding.GetBytes(res);
                parStream.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
