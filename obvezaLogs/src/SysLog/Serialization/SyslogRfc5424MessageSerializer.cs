namespace obveza.Logs.SysLog.Serialization
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Сериализатор SYSLOG сообщений по RFC 5424:
    /// &lt;PRI&gt;1 TIMESTAMP HOSTNAME APP-NAME PROCID MSGID [SD-ID PARAM="значение"...]...
    /// Текст сообщения передается элементом структурированных данных (SyslogMessage.Message).
    /// </summary>
    internal class SyslogRfc5424MessageSerializer
        : SyslogMessageSerializerBase, ISyslogMessageSerializer
    {
        /// <summary>
        /// Пустое значение поля заголовка.
        /// </summary>
        private const string NilValue = "-";

        /// <summary>
        /// Кодировка вывода (UTF-8 без BOM).
        /// </summary>
        public Encoding Encoding { get; private set; }

        public SyslogRfc5424MessageSerializer()
        {
            Encoding = new UTF8Encoding(false);
        }

        /// <summary>
        /// Сериализация Syslog-сообщения в поток.
        /// </summary>
        /// <param name="parMessage">Syslog-сообщение</param>
        /// <param name="parStream">Поток для записи</param>
        public void Serialize(SyslogMessage parMessage, Stream parStream)
        {
            var timestamp = parMessage.DateTimeOffset.HasValue
                ? parMessage.DateTimeOffset.Value.ToString("yyyy-MM-ddTHH:mm:ss.ffffffK")
                : NilValue;

            var sb = new StringBuilder();
            sb.AppendFormat("<{0}>{1} {2} {3} {4} {5} {6}",
                calculatePriority(parMessage.Facility, parMessage.Severity), parMessage.Version, timestamp,
                formatHeaderField(parMessage.HostName, 255),
                formatHeaderField(parMessage.AppName, 48),
                formatHeaderField(parMessage.ProcId, 128),
                formatHeaderField(parMessage.MsgId, 32));

            sb.Append(' ');
            var sdCount = appendStructuredData(sb, parMessage.StructuredDataElements)
                + appendStructuredData(sb, parMessage.Message);
            if (sdCount == 0)
            {
                sb.Append(NilValue);
            }

            var bytes = Encoding.GetBytes(sb.ToString());
            parStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Поле заголовка: только печатные ASCII символы, не длиннее допустимого, пустое - "-".
        /// </summary>
        private static string formatHeaderField(string parValue, int parMaxLength)
        {
            var value = parValue.FormatSyslogField(NilValue, parMaxLength);
            value = value.RemoveNonAsciiChars(new char[value.Length]);
            return value.Length == 0 ? NilValue : value;
        }

        /// <summary>
        /// Вывод элементов [SD-ID PARAM="значение"...], возвращает количество элементов.
        /// </summary>
        private static int appendStructuredData(StringBuilder sb, IEnumerable<StructuredDataElement> parElements)
        {
            var count = 0;
            if (parElements == null)
            {
                return count;
            }

            foreach (var element in parElements)
            {
                var buffer = new char[element.SdID.Length];
                sb.Append('[').Append(element.SdID.FormatSyslogSdNameField(buffer));
                foreach (var parameter in element.Parameters)
                {
                    var nameBuffer = new char[Math.Max(parameter.Key.Length, 1)];
                    sb.Append(' ').Append(parameter.Key.FormatSyslogSdNameField(nameBuffer))
                        .Append("=\"").Append(escapeParamValue(parameter.Value)).Append('"');
                }
                sb.Append(']');
                count++;
            }

            return count;
        }

        /// <summary>
        /// В значении параметра символы '"', '\' и ']' экранируются обратной косой чертой.
        /// </summary>
        private static string escapeParamValue(string parValue)
        {
            if (parValue == null)
            {
                return string.Empty;
            }

            var sb = new StringBuilder(parValue.Length);
            foreach (var ch in parValue)
            {
                if (ch == '"' || ch == '\\' || ch == ']')
                {
                    sb.Append('\\');
                }
                sb.Append(ch);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Допустимый символ SD-NAME (RFC 5424): кроме '=', ']', '"' и пробела.
        /// </summary>
        internal static bool isAllowedChar(char parChar)
        {
            return parChar != '=' && parChar != ']' && parChar != '"' && parChar != ' ';
        }
    }
}
