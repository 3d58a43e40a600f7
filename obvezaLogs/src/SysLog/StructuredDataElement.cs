namespace obveza.Logs.SysLog
{
    using System.Collections.Generic;

    /// <summary>
    /// Хранение данных в SYSLOG
    /// </summary>
    public class StructuredDataElement
    {
        /// <summary>
        /// Идентификатор сообщения по умолчанию
        /// </summary>
        public const string DEFAULT_PARSDID = "kbrnSDID";

        /// <summary>
        /// Идентификатор сообщения по умолчанию
        /// </summary>
        public const string DEFAULT_PARSDID_MESSAGE_PART = "kbrnMsgSDID";

        /// <summary>
        /// PEN по умолчанию
        /// </summary>
        public const string DEFAULT_PRIVATE_ENTERPRISE_NUMBER = "32474";

        /// <summary>
        /// Идентификатор сообщения
        /// </summary>
        private readonly string _sdId;

        /// <summary>
        /// Параметры сообщения
        /// </summary>
        private readonly Dictionary<string, string> _parameters;

        /// <summary>
        /// StructuredDataElement
        /// </summary>
        /// <param name="parUserName">Имя пользователя</param>
        /// <param name="parIPAddress">IP-адрес</param>
        /// <param name="parFileName">Имя файла</param>
        /// <param name="parTimeStamp">Отметка времени</param>
        /// <param name="parAction">Действие</param>
        public StructuredDataElement(string parUserName,
            string parIPAddress, string parFileName, string parTimeStamp, string parAction)
        {
            // The SD-ID takes the form name@number, for example "kbrnSDID@32474".
            _sdId = DEFAULT_PARSDID + "@" + DEFAULT_PRIVATE_ENTERPRISE_NUMBER;

            // Null values are allowed and are stored as given.
            var dictionary = new Dictionary<string, string>
                {
                    { "userName", parUserName },
                    { "ip", parIPAddress },
                    { "time", parTimeStamp },
                    { "action", parAction },
                };
            // fileName is left out when empty, so records built from SyslogMessageData never carry
            // it.
            if (!string.IsNullOrEmpty(parFileName))
            {
                dictionary.Add("fileName", parFileName);
            }

            _parameters = dictionary;
        }

        /// <summary>
        /// StructuredDataElement
        /// </summary>
        /// <param name="parMessage">Текст сообщения</param>
        public StructuredDataElement(string parMessage)
        {
            // The message element always has exactly one "message" parameter.
            _sdId = DEFAULT_PARSDID_MESSAGE_PART + "@" + DEFAULT_PRIVATE_ENTERPRISE_NUMBER;

            var dictionary = new Dictionary<string, string>
                {
                    { "message", parMessage },
                };

            _parameters = dictionary;
        }

        /// <summary>
        /// Идентификатор сообщения.
        /// </summary>
        public string SdID
        {
            get { return _sdId; }
        }

        /// <summary>
        /// Параметры сообщения.
        /// </summary>
        public Dictionary<string, string> Parameters
        {
            // Returns the live dictionary, so changes made by a caller affect this element.
            get { return _parameters; }
        }
    }
}
